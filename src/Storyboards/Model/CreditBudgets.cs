namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

public static class CreditBudgets
{
    public const string AnswerFits = "fits";

    public const string AnswerWouldPass = "would pass";

    public const string AnswerNoBudget = "no budget";

    /// <summary>
    /// Relies on the enum's order: ShotAutopilot and every level declared after it need a budget.
    /// </summary>
    public static bool LevelNeedsBudget(AutomationLevel level) => level >= AutomationLevel.ShotAutopilot;

    // What to say for a change that cannot be done, or null when it is allowed:
    // a level that needs a budget cannot be chosen without one.
    public static string? Refusal(AutomationLevel level, int? budget) =>
        !LevelNeedsBudget(level) || budget != null
            ? null
            : AutomationLevels.Label(level) + " needs a credit budget: set one first (a whole number of credits above 0), then choose the level.";

    /// <summary>
    /// Only checks that a budget is set, so a budget of 0 still gives null.
    /// </summary>
    public static string? Refusal(BasePrompt prompt) => Refusal(prompt.Level, prompt.CreditBudget);
}
