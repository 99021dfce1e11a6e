using System;
using com.shephertz.app42.paas.sdk.csharp;

/// <summary>
/// An App42 request callback that hands the response or the failure to the given actions; a null
/// action ignores that outcome.
/// </summary>
public class App42GameCb : App42CallBack
{
    private readonly Action<object> onSuccess;
    private readonly Action<Exception> onException;

    public App42GameCb(Action<object> onSuccess, Action<Exception> onException)
    {
        this.onSuccess = onSuccess;
        this.onException = onException;
    }

    public void OnSuccess(object response)
    {
        onSuccess?.Invoke(response);
    }

    public void OnException(Exception e)
    {
        onException?.Invoke(e);
    }
}
