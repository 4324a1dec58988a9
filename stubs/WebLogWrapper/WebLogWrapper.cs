// Stand-in for the maker's licence and web-log service (WebLogWrapper), which can't be had.
// It holds the registration states and the code check; the check always refuses.

namespace WebLogWrapper
{
    public enum RegistrationState
    {
        REGISTRATION_STATE_UNREGISTERED,
        REGISTRATION_STATE_REGISTERED
    }

    public static class Registration
    {
        /// <summary>Asks the licence service about a registration code: this stand-in refuses every code.</summary>
        public static RegistrationState Verify(string code)
        {
            return RegistrationState.REGISTRATION_STATE_UNREGISTERED;
        }
    }
}
