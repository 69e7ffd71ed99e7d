using System;
using System.Collections.Generic;
using UnityEngine;

using MelriLor.FenbeLio.Services;
using MelriLor.Core;
using MelriLor.Core.BaseAppLib;

namespace CF.Online
{
  public abstract class CFOnlineService
  {
    protected AsyncOperation<CFUser> m_operation;
    protected UserService m_userService;
    protected CFRequestManager m_requestManager;

    protected CFOnlineService()
    {

    }

    public virtual void Start(CFRequestManager requestManager, CFOnlineServiceManager serviceManager)
    {
      m_requestManager = requestManager;
      m_userService = serviceManager.GetFenbeLioService<UserService>();
    }

    public virtual void OnComplete(AsyncOperation<CFUser> op)
    {
      if (this.m_operation == op)
      {
        this.m_operation = null;
      }
    }

    // The CF server whose every answer OnAnyResponseReceived sees, once ListenToAllResponses has been called
    private CFServer m_listenedServer;

    /// <summary>
    /// Sends one call (one at a time, as every CF service does): a request of that type to url, which
    /// setArguments fills in (and may note what the answer is compared with) before it goes. CFServer
    /// reads the answer, this service's part first. Returns the call in flight: this one, or the earlier
    /// one not complete yet, in which case nothing is sent.
    /// </summary>
    protected AsyncOperation<CFUser> Send(string url, Request.Type type, Action<Request> setArguments)
    {
      if (m_operation == null)
      {
        var request = new Request(url, m_userService.CurrentUser, type);
        var op = new AsyncOperation<CFUser>(request);

        if (setArguments != null)
        {
          setArguments(request);
        }

        request.SetCompleteCallback(r => AppManager.OnlineServiceManager.CFServer.OnResponseReceived(request, op, this));

        m_requestManager.SendRequest(request);

        m_operation = op;
      }

      return m_operation;
    }

    /// <summary>
    /// Sends one POST call with these arguments (none when null), as Send above.
    /// </summary>
    protected AsyncOperation<CFUser> Send(string url, IDictionary<string, object> arguments)
    {
      return Send(url, Request.Type.POST, request => SetArguments(request, arguments));
    }

    /// <summary>
    /// Sets each of the arguments on the request, in their order; nothing when there are none.
    /// </summary>
    protected static void SetArguments(Request request, IDictionary<string, object> arguments)
    {
      if (arguments == null)
      {
        return;
      }

      foreach (KeyValuePair<string, object> argument in arguments)
      {
        request.SetArgument(argument.Key, argument.Value);
      }
    }

    /// <summary>
    /// Makes OnAnyResponseReceived see every successful CF answer (the login's too), not only this service's.
    /// Called from Start: the server listened to before is left, so a restart does not listen twice.
    /// </summary>
    protected void ListenToAllResponses(CFOnlineServiceManager serviceManager)
    {
      if (m_listenedServer != null)
      {
        m_listenedServer.ResponseReceived -= OnAnyResponseReceived;
      }
      m_listenedServer = serviceManager.CFServer;
      m_listenedServer.ResponseReceived += OnAnyResponseReceived;
    }

    /// <summary>
    /// Any successful CF answer, once ListenToAllResponses has been called: the part of the user's state
    /// that this service keeps.
    /// </summary>
    protected virtual void OnAnyResponseReceived(Request request, IDictionary<string, object> data)
    {
    }
  }
}
