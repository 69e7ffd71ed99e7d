using System.Collections;
using MelriLor.FenbeLio.Services;

namespace MelriLor.FenbeLio.Tasks
{
    /// <summary>
    /// Makes the tasks that log a platform user in.
    /// </summary>
    public static class UserLoginTaskMachineFactory
    {
        public const string UserParameter = "user";

        /// <summary>
        /// Logs in the "user" parameter with its primary auth service. With no user, an anonymous user is made
        /// first when the task may create one; else the task fails.
        /// </summary>
        public static ServerTaskMachine CreateAutoLogin()
        {
            return new ServerTaskMachine("AutoLogin", EnsureUser, LogIn);
        }

        private static UserService GetUserService()
        {
            return CoreObjectManager.ServiceManager != null ? CoreObjectManager.ServiceManager.GetService<UserService>() : null;
        }

        private static IEnumerator EnsureUser(ServerTaskMachine machine)
        {
            User user = machine.GetParameter<User>(UserParameter);
            if (user != null && user.PrimaryAuthService != null)
            {
                yield break;
            }

            UserService userService = GetUserService();
            if (userService == null || !machine.AllowCreation)
            {
                machine.Fail();
                yield break;
            }

            AsyncFenbeLioOperation<UserService.UserOpCompleted> create = userService.CreateAnonymousUser();
            yield return create.Wait();
            if (!create.IsSuccessful || create.Data.User == null || create.Data.User.FenbeLioID <= 0L)
            {
                machine.Fail();
                yield break;
            }

            machine.Parameters[UserParameter] = create.Data.User;
        }

        private static IEnumerator LogIn(ServerTaskMachine machine)
        {
            User user = machine.GetParameter<User>(UserParameter);
            UserService userService = GetUserService();
            if (user == null || user.PrimaryAuthService == null || userService == null)
            {
                machine.Fail();
                yield break;
            }

            AsyncFenbeLioOperation<UserService.UserOpCompleted> login = userService.Login(null, user.PrimaryAuthService.Type, user.PrimaryAuthService.Token);
            yield return login.Wait();
            if (login.IsSuccessful && login.Data.User != null)
            {
                machine.Parameters[UserParameter] = login.Data.User;
                machine.Succeed();
            }
            else
            {
                machine.Fail();
            }
        }
    }
}
