namespace TELTATRO.VideoProducerContext.Core.Domain.Presentations.Logic;

/// <summary>How a made file is linked into the plan: by writing the plan files, or through tools.</summary>
public enum GenerationLinking { PlanFiles, Tools }
