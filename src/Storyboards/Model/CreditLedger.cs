using System;
using System.Collections.Generic;
using System.Linq;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

/// <summary>One draw the app made on its own: how many credits, why, when, and the balance around it where known.</summary>
public class CreditSpend
{
    /// <summary>
    /// Summed by Total, which Left and WouldPass compare with the budget. For example, with budget
    /// 100 and 90 spent, Left gives 10. A 10-credit spend does not pass, but 11 does.
    /// </summary>
    public int Credits { get; set; }
    public string What { get; set; } = "";
    public DateTimeOffset At { get; set; }
    /// <summary>
    /// Null when the balance is not known. The ledger itself never reads these.
    /// </summary>
    public int? BalanceBefore { get; set; }
    public int? BalanceAfter { get; set; }
}

/// <summary>
/// The running account of credits spent, checked against
/// <see cref="BasePrompt.CreditBudget"/>.
/// </summary>
public class CreditLedger
{
    /// <summary>The sum of every spend recorded.</summary>
    public int Total => Spends.Sum(spend => spend.Credits);

    /// <summary>Credits left under a budget; null when there is none, and never below 0.</summary>
    public int? Left(int? budget) => budget is { } limit ? Math.Max(0, limit - Total) : null;

    /// <summary>Whether spending this much more would pass the budget; always false with none.</summary>
    public bool WouldPass(int? budget, int credits) => budget is { } limit && Total + credits > limit;

    /// <summary>Records a spend and gives it back, so a caller can log what it did.</summary>
    public CreditSpend Record(int credits, string what, DateTimeOffset at, int? balanceBefore = null, int? balanceAfter = null)
    {
        // Stored exactly as given, with no check on the amount's sign.
        var spend = new CreditSpend { Credits = credits, What = what, At = at, BalanceBefore = balanceBefore, BalanceAfter = balanceAfter };

        // Appended at the end, so Spends keeps the order made and Total counts it at once.
        Spends.Add(spend);

        return spend;
    }

    /// <summary>Every spend, in the order made.</summary>
    public List<CreditSpend> Spends { get; set; } = new();
}
