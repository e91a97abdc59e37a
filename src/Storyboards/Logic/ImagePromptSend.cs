using TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Model;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>
/// What the host sends to the image generator for one take:
/// <para>
/// <see cref="Prompt"/> is what is sent to the tool, in full.
/// </para>
/// <para>
/// <see cref="References"/> are the pictures sent with the prompt. Order matters, because the prompt
/// labels each one by its place in the list.
/// </para>
/// <para>
/// <see cref="FurtherDrafts"/> are the further takes reserved behind this one, when there are any.
/// </para>
/// </summary>
public record ImagePromptSend(
	string Prompt,
	PromptRecord Record,
	TakeTarget Target,
	string SaveAs,
	int TakeNumber,
	IReadOnlyList<ImagePromptReference> References,
	IReadOnlyList<ReservedTake>? FurtherDrafts = null);
