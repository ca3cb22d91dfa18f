using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ZendeNex
{
    /// <summary>
    /// A chain of steps run in order from Commit. A step given the chain calls Done to go on, and may leave a
    /// Result for the steps after it.
    /// </summary>
    public class Await
    {
        private List<Action<Await>> Steps = new List<Action<Await>>();
        private int NextStep;
        public object Result;

        public Await AddFn(Action fn)
        {
            return AddDl(delegate(Await aw) { fn(); aw.Done(); });
        }

        public Await AddDl(Action<Await> fn)
        {
            Steps.Add(fn);
            return this;
        }

        [AlternateSignature]
        public extern Await AddAw(Action<Await> fn);

        [AlternateSignature]
        public extern Await AddAw(Action<Await, Action<PopOptions>> fn, Action<PopOptions> setup);

        public Await AddAw<T>(Action<Await, T> fn, T arg)
        {
            return AddDl(delegate(Await aw) { fn(aw, arg); });
        }

        public void Commit()
        {
            Done();
        }

        public void Done()
        {
            if (NextStep < Steps.Count)
                Steps[NextStep++](this);
        }

        /// <summary>
        /// Goes on only when the last step's result is the one required; otherwise the chain ends here.
        /// </summary>
        public static void RequireResultAw(Await aw, bool required)
        {
            if ((bool)aw.Result == required)
                aw.Done();
        }
    }
}
