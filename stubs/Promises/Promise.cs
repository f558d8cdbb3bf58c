// Stand-in for the RSG promise library: a promise is resolved or rejected once; handlers added
// before or after that run then. A handler that throws rejects the promise it returns.
using System;
using System.Collections.Generic;

namespace RSG
{
    public interface IPromise<T>
    {
        IPromise<T> Then(Action<T> onResolved);

        IPromise<U> Then<U>(Func<T, IPromise<U>> onResolved);

        IPromise<T> Catch(Action<Exception> onRejected);
    }

    public class Promise<T> : IPromise<T>
    {
        private readonly List<Action> handlers = new List<Action>();
        private bool settled;
        private T value;
        private Exception error;

        public Promise() { }

        public Promise(Action<Action<T>, Action<Exception>> resolver)
        {
            try
            {
                resolver(Resolve, Reject);
            }
            catch (Exception e)
            {
                Reject(e);
            }
        }

        public void Resolve(T resolved) { Settle(resolved, null); }

        public void Reject(Exception rejected) { Settle(default(T), rejected); }

        public IPromise<T> Then(Action<T> onResolved)
        {
            var result = new Promise<T>();
            OnSettled(() =>
            {
                if (error != null)
                {
                    result.Reject(error);
                    return;
                }
                try
                {
                    onResolved(value);
                    result.Resolve(value);
                }
                catch (Exception e)
                {
                    result.Reject(e);
                }
            });
            return result;
        }

        public IPromise<U> Then<U>(Func<T, IPromise<U>> onResolved)
        {
            var result = new Promise<U>();
            OnSettled(() =>
            {
                if (error != null)
                {
                    result.Reject(error);
                    return;
                }
                try
                {
                    onResolved(value).Then(result.Resolve).Catch(result.Reject);
                }
                catch (Exception e)
                {
                    result.Reject(e);
                }
            });
            return result;
        }

        public IPromise<T> Catch(Action<Exception> onRejected)
        {
            var result = new Promise<T>();
            OnSettled(() =>
            {
                if (error == null)
                {
                    result.Resolve(value);
                    return;
                }
                try
                {
                    onRejected(error);
                    result.Resolve(default(T));
                }
                catch (Exception e)
                {
                    result.Reject(e);
                }
            });
            return result;
        }

        private void Settle(T resolved, Exception rejected)
        {
            // A second resolve or reject is silently ignored in this stub, unlike RSG, which
            // throws a PromiseStateException when a promise that is no longer pending is settled
            // again.
            if (settled) return;
            settled = true;
            value = resolved;
            error = rejected;
            foreach (Action handler in handlers) handler();
            handlers.Clear();
        }

        private void OnSettled(Action handler)
        {
            if (settled) handler();
            else handlers.Add(handler);
        }
    }
}
