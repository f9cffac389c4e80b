// Stand-in for Steamworks.NET's CallResult: hands the result of one asynchronous call to its
// handler when SteamAPI.RunCallbacks answers that call, never inside the call itself.
namespace Steamworks
{
    internal interface ICallResult
    {
        void Deliver(object result);
    }

    public sealed class CallResult<T> : ICallResult where T : struct
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private APIDispatchDelegate m_Func;
        private SteamAPICall_t m_hAPICall;

        public CallResult(APIDispatchDelegate func = null)
        {
            m_Func = func;
        }

        /// <summary>Waits for the call's result, dropping any call this one was waiting for.
        /// A null func keeps the handler given before.</summary>
        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null)
        {
            if (func != null)
                m_Func = func;
            if (IsActive())
                SteamAPI.s_waiting.Remove(m_hAPICall.m_SteamAPICall);
            m_hAPICall = hAPICall;
            if (hAPICall.m_SteamAPICall != 0)
                SteamAPI.s_waiting[hAPICall.m_SteamAPICall] = this;
        }

        public bool IsActive()
        {
            ICallResult waiter;
            return SteamAPI.s_waiting.TryGetValue(m_hAPICall.m_SteamAPICall, out waiter) && waiter == this;
        }

        // A result of another type than T comes as an I/O failure.
        void ICallResult.Deliver(object result)
        {
            if (m_Func == null)
                return;
            if (result is T)
                m_Func((T)result, false);
            else
                m_Func(default(T), true);
        }
    }
}
