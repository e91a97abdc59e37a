/*
 * Declares an asynchronous call that takes a full path and a longest-side size and returns a byte
 * array.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TELTATRO.VideoProducerContext.Core.Media;

public interface IVideoFrameGrabber
{
  Task<byte[]> FirstFramePNG(string fullPath,
    int longestSide, CancellationToken token = default);
}
