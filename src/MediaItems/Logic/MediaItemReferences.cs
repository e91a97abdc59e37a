// Which storyboard fields point at a media item. A key is not a structural
// reference, so nothing in the database knows this.

using System.Collections;

using TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Model;
using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.MediaItems.Logic;

public static class MediaItemReferences
{
  /// <summary>
  /// Every place a storyboard holds a reference to the given media item: a
  /// MediaItemID on any record in the model, at the root or nested however deep.
  /// Reflection over the model rather than a list of field names - a new record
  /// that carries one does not need this changed to be found.
  /// </summary>
  public static IReadOnlyList<MediaReference> To( Storyboard storyboard , Guid mediaItemID )
  {
    var found = new List<MediaReference>();

    Walk( storyboard , mediaItemID , found );

    return found;
  }

  private static void Walk( object node , Guid mediaItemID , List<MediaReference> found )
  {
    // The node's own class may be a subclass from another namespace. Reading goes through its
    // nearest model base, so that subclass's extra properties are not searched.
    var model = ModelTypeOf( node.GetType() );

    // A record without a Guid "_id" is reported with Guid.Empty.
    var id = model.GetProperty( "_id" )?.GetValue( node ) is Guid g ? g : Guid.Empty;

    foreach (var property in model.GetProperties( System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance ))
    {
      // Indexers would need arguments to read, so they are skipped.
      if (property.GetIndexParameters().Length > 0)
        continue;

      var value = property.GetValue( node );

      if (value is null)
        continue;

      // Only nullable Guid properties ending in "MediaItemID" match; a plain Guid property with
      // that suffix is walked past.
      if (property.PropertyType == typeof( Guid? )
       && property.Name.EndsWith( "MediaItemID" , StringComparison.Ordinal ))
      {
        if ((Guid)value == mediaItemID)
          found.Add( new MediaReference( model.Name , id , property.Name ) );

        continue;
      }

      // Strings are sequences of characters and are excluded. Only model elements are descended
      // into, so a list of bare Guids is not searched.
      if (value is IEnumerable sequence && value is not string)
      {
        foreach (var element in sequence)
          if (element is not null && IsModel( element.GetType() ))
            Walk( element , mediaItemID , found );

        continue;
      }

      if (IsModel( value.GetType() ))
        Walk( value , mediaItemID , found );
    }
  }

  private static bool IsModel( Type type ) => ModelTypeOf( type ) != null;

  // Every storyboard model class lives in the Storyboard's namespace. That is
  // the trust boundary: reflection walks types it finds by following
  // properties, so it must not wander into types from elsewhere.
  private static readonly string ModelNamespace =
      typeof( Storyboard ).Namespace!;

  private static Type? ModelTypeOf( Type type )
  {
    // Structs, interfaces and object itself never count as model types.
    for (var current = type ; current != null && current.IsClass && current != typeof( object ) ; current = current.BaseType)
      if (current.Namespace == ModelNamespace)
        return current;

    return null;
  }
}

/// <summary>
/// One field that refers to a media item. Record names the model class the
/// field sits on, nested records included; RecordID is that record's _id, or
/// empty when it has none.
/// </summary>
public record MediaReference( string Record , Guid RecordID , string Field );
