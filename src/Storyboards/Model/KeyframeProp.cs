/*
 * A shot's prop entry: prop id plus optional state id, compared by value.
 */
namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

public record KeyframeProp(Guid PropID, Guid? PropStateID);
