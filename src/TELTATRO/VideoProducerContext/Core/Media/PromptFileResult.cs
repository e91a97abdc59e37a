/*
 * Pairs a relative path with WasWritten and AlreadyExists flags; records compare by value.
 */
namespace TELTATRO.VideoProducerContext.Core.Media;

public sealed record PromptFileResult(string RelativePath, bool WasWritten, bool AlreadyExists);
