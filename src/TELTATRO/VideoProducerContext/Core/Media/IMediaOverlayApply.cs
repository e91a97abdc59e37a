/*
 * Declares one asynchronous operation that takes a folder, an owner kind and ID, and a list of
 * file entries, and returns an integer.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using TELTATRO.FilesContext.Core.Files;

namespace TELTATRO.VideoProducerContext.Core.Media;

public interface IMediaOverlayApply
{
  Task<int> Apply(string folder, string ownerKind, Guid ownerID,
    IReadOnlyList<FileEntry> files, CancellationToken token = default);
}
