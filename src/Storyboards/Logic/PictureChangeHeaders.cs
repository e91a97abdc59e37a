using System;

namespace TELTATRO.VideoProducerContext.Core.Domain.Storyboards.Logic;

/// <summary>The X-VP-* request headers that say who made a picture change. Read turns them into a
/// PictureChangeSource, falling back to the given author when no author header is set.</summary>
public static class PictureChangeHeaders
{
	public const string Author = "X-VP-Author";
	public const string Chat = "X-VP-Chat";
	public const string Turn = "X-VP-Turn";

	public static PictureChangeSource Read(Func<string, string> header, string fallbackAuthor)
	{
		string given = Given(header(Author));
		// Chat and Turn count only alongside an author header; without one they are dropped.
		return given is null
			? new PictureChangeSource(fallbackAuthor)
			: new PictureChangeSource(Author: given, Chat: Given(header(Chat)), Turn: Given(header(Turn)));
	}

	/// <summary>
	/// Blank or whitespace-only headers count as absent; others are trimmed.
	/// </summary>
	private static string Given(string value) => string.IsNullOrWhiteSpace(value) ? null : value.Trim();
}
