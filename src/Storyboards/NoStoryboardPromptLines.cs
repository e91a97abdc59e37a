using TELTATRO.VideoProducerContext.Core.Domain.Shared.Model;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards;

/// <summary>
/// A source of storyboard prompt lines that has none to give.
/// </summary>
public sealed class NoStoryboardPromptLines : IStoryboardPromptLinesSource
{
    /// <summary>
    /// Always returns a completed task holding an empty list, never null. The project and the token
    /// are ignored.
    /// </summary>
    public Task<IReadOnlyList<string>> For(Guid? projectID, CancellationToken cancellationToken = default)
        => Task.FromResult<IReadOnlyList<string>>(Array.Empty<string>());
}
