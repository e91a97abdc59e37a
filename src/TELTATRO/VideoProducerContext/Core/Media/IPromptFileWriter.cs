/*
 * Declares an asynchronous write of text content under a file name for a storyboard, with an
 * overwrite flag, yielding a PromptFileResult.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TELTATRO.VideoProducerContext.Core.Media;

public interface IPromptFileWriter
{
  Task<PromptFileResult> Write(Guid storyboardID, string fileName,
    string content, bool overwrite, CancellationToken token = default);
}
