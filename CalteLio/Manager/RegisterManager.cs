using System;
using WebLogWrapper;

namespace CalteLio.Manager
{
    public class RegistrationStateChangeEventArgs : EventArgs
    {
        public RegistrationState State { get; set; }
    }

    /// <summary>
    /// The registration, checked by the licence service (WebLogWrapper). The code that passed is
    /// kept in Config and checked again at start.
    /// </summary>
    public class RegisterManager
    {
        private static RegisterManager instance = null;

        public RegistrationState State { get; private set; } = RegistrationState.REGISTRATION_STATE_UNREGISTERED;

        public event EventHandler<RegistrationStateChangeEventArgs> RegistrationStateChangeEvent;

        public static RegisterManager GetInstance()
        {
            if (instance == null)
                instance = new RegisterManager();
            return instance;
        }

        /// <summary>Checks the stored code.</summary>
        public RegistrationState VerifyCode()
        {
            return Check(Config.GetInstance().RegistrationCode);
        }

        /// <summary>Registers with a code; the code is kept when the licence service accepts it.</summary>
        public bool Register(string code)
        {
            if (Check(code) == RegistrationState.REGISTRATION_STATE_UNREGISTERED)
                return false;
            Config cfg = Config.GetInstance();
            cfg.RegistrationCode = code;
            cfg.Save();
            return true;
        }

        private RegistrationState Check(string code)
        {
            State = string.IsNullOrEmpty(code) ? RegistrationState.REGISTRATION_STATE_UNREGISTERED : Registration.Verify(code);
            RegistrationStateChangeEvent?.Invoke(this, new RegistrationStateChangeEventArgs { State = State });
            return State;
        }
    }

    public class UserManager
    {
        private static UserManager instance = null;

        public static UserManager GetInstance()
        {
            if (instance == null)
                instance = new UserManager();
            return instance;
        }

        /// <summary>True only for a registered user.</summary>
        public bool IsCurrentUserEffective()
        {
            return RegisterManager.GetInstance().State != RegistrationState.REGISTRATION_STATE_UNREGISTERED;
        }
    }
}
