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
  }
}
