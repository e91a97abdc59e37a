using TELTATRO.FilesContext.Core.Keys;
using System;
using System.IO;
using System.Linq;

namespace TELTATRO.VideoProducerContext.Core.Media;

/// <summary>
/// The picture of a video's first frame, filed beside the video.
/// </summary>
public static class FirstFrameFile
{
    /// <summary>The tail of the first-frame picture's file name.</summary>
    public const string Suffix = "-first-frame.png";

    /// <summary>
    /// The picture's file name for a video: the video's name without its extension, then <see cref="Suffix"/>.
    /// </summary>
    public static string NameFor(string videoRelativePath)
    {
        // Only the last extension goes and any folders are dropped. For example, "shots/a.b.mp4"
        // gives "a.b-first-frame.png".
        return Path.GetFileNameWithoutExtension(videoRelativePath) + Suffix;
    }

    /// <summary>Where that picture belongs: beside the video.</summary>
    public static string PathFor(string videoRelativePath)
    {
        // The parent and the name are both taken from the same normalised path, so they agree on
        // its form.
        var video = RelativePath.Normalize(videoRelativePath);

        return RelativePath.Join(RelativePath.Parent(video), NameFor(video));
    }
}
