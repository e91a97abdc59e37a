// The rules a caller's change to a media item's row must keep.

using System.IO;

using TELTATRO.FilesContext.Core.Keys;

using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Logic;

/// <summary>
/// Both checks throw ArgumentException under the caller's parameter name rather than returning a
/// result, so a failed rule stops the change.
/// </summary>
public static class MediaItemChangeRules
{
  /// <summary>
  /// A rename is a move within one folder: a file that changed folder is a move,
  /// and one that changed extension would leave its record describing the wrong
  /// MIME type.
  /// </summary>
  public static void RequireRenameInsideFolder( MediaItem item ,
                                                string newRelativePath ,
                                                string parameterName )
  {
    // Folders are compared ignoring case, so "Shots/A/x.mp4" to "shots/a/y.mp4" counts as the same
    // folder and passes.
    if (!string.Equals( RelativePath.Parent( item.RelativePath ) , RelativePath.Parent( newRelativePath ) , StringComparison.OrdinalIgnoreCase ))
      throw new ArgumentException( "A file is renamed inside its own folder; the new path is in another folder." , parameterName );

    // The comparison ignores case, so ".MP4" to ".mp4" passes; a name without an extension
    // becoming one with an extension fails.
    if (!string.Equals( Path.GetExtension( item.RelativePath ) , Path.GetExtension( newRelativePath ) , StringComparison.OrdinalIgnoreCase ))
      throw new ArgumentException( "A rename keeps the file's extension." , parameterName );
  }

  /// <summary>
  /// Two records of different kinds never describe one another's file, and two
  /// records of one kind whose owners differ are different generations apiece -
  /// swapping the file wholesale across either would strand the generation it
  /// came from and hand the record another one's files.
  /// </summary>
  public static void RequireSameKindAndOwner( MediaItem old , MediaItem replacement , string parameterName )
  {
    if (old.Kind != replacement.Kind)
      throw new ArgumentException( "The two media items are not the same kind of file." , parameterName );

    // Owner kind is compared case-sensitively, unlike the paths above; both kind and ID must
    // match.
    if (!string.Equals( old.OwnerKind , replacement.OwnerKind , StringComparison.Ordinal )
     || old.OwnerID != replacement.OwnerID)
      throw new ArgumentException( "The two media items belong to different records." , parameterName );
  }
}
