/*
 * Entity base with Guid ids, string creator names and DateTimeOffset creation times, whose
 * defaults come from handlers that the static constructor attaches to the inherited static
 * Changing events. Each handler fills e.Result only when no earlier handler has set Handled,
 * supplying a new Guid, the current thread principal's identity name, or the local current time.
 */
using System;
using System.Runtime.Serialization;

namespace Galvetix.Data.Edm
{
    [Serializable]
    [DataContract]
    public class CreateEntity : CreateEntity<Guid, String, DateTimeOffset>
    {
        /// <summary>
        /// Runs once, when CreateEntity is first used, so these defaults are not attached before
        /// then.
        /// </summary>
        static CreateEntity()
        {
            ChangingId += (sender, e) =>
            {
                if (!e.Handled)
                {
                    e.Result = Guid.NewGuid();
                }
            };
            ChangingCreatedBy += (sender, e) =>
            {
                if (!e.Handled)
                {
                    e.Result = System.Threading.Thread.CurrentPrincipal.Identity.Name;
                }
            };
            ChangingCreatedOn += (sender, e) =>
            {
                if (!e.Handled)
                {
                    e.Result = DateTimeOffset.Now;
                }
            };
        }
        public CreateEntity()
        {
        }

        public CreateEntity(ChangeTracking changeTracking) : base(changeTracking)
        {
        }

        public CreateEntity(PersistChange persistChange) : base(persistChange)
        {
        }

        public CreateEntity(PersistChange persistChange, ChangeTracking changeTracking) : base(persistChange,
            changeTracking)
        {
        }
    }
}
