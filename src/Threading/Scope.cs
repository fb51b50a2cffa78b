/*
 * Keeps a per-thread stack of ambient instances for each T: the constructor pushes onto a chain
 * headed by a thread-static field, Current reads its top, and Dispose pops by restoring the head
 * to the scope's parent, so nested scopes must be disposed innermost first.
 */
namespace Galvetix.Threading
{
    using System;
    using System.Linq.Expressions;
    using System.Security.Principal;

    public class Scope<T> :  IDisposable
    {
        /// <summary>
        /// Each thread and each closed T has its own head, which starts null on every thread.
        /// </summary>
        [ThreadStatic]
        private static Scope<T> _head;

        private bool _disposed;
        private bool _disposeInstance;
        private T _instance;
        private Scope<T> _parent;

        public Scope(T instance) :
            this(instance, true)
        {
            return;
        }

        public Scope(T instance, bool disposeInstance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            // set:
            this._instance = instance;
            this._disposeInstance = disposeInstance;
            // Links to the previous top so Dispose can restore it.
            this._parent = Scope<T>._head;
            Scope<T>._head = this;
        }

        /// <summary>
        /// Accesses the top scope instance.
        /// </summary>
        /// <value>The scope value.</value>
        public static T Current
        {
            get
            {
                // With no open scope on this thread, this returns default(T), which is null for
                // reference types.
                return Scope<T>._head != null ? Scope<T>._head._instance : default(T);
            }
        }

        /// <summary>
        /// Pops this scope from the top of the chain.
        /// </summary>
        public void Dispose()
        {
            if (!this._disposed)
            {
                // Set first, so a repeated Dispose neither pops the chain again nor disposes the
                // instance twice.
                this._disposed = true;
                Scope<T>._head = this._parent;

                if (this._disposeInstance)
                {
                    var instance = this._instance as IDisposable;
                    if (instance != null)
                    {
                        instance.Dispose();
                    }
                }
            }
        }

        protected Scope()
        {
            return;
        }
    }
}
