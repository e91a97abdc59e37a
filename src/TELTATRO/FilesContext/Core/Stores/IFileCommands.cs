namespace TELTATRO.FilesContext.Core.Stores;

/// <summary>The host's file store.</summary>
public interface IFileCommands
{
    Task Delete(string relativePath, CancellationToken token = default);
}
