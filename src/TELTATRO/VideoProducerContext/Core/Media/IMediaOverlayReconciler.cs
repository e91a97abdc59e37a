/*
 * Declares an asynchronous reconcile for an owner and bin folder returning an integer, plus an
 * Indexed event carrying a string and Guid.
 */
using System;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;


namespace TELTATRO.VideoProducerContext.Core.Media;

public interface IMediaOverlayReconciler
{
  Task<int> Reconcile(string ownerKind, Guid ownerID, string binFolder, CancellationToken token = default);

  event Action<string, Guid> Indexed;
}
