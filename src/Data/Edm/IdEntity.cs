/*
 * Guid-keyed entity type: its constructors only forward to IdEntity<Guid>, and its static
 * constructor hooks the ChangingId event to supply a fresh Guid whenever no earlier handler has
 * already handled it.
 */
using System;
using System.Runtime.Serialization;

namespace Galvetix.Data.Edm
{
    [Serializable]
    [DataContract]
    public class IdEntity : IdEntity<Guid>
    {
        /// <summary>
        /// Runs once, before the first instance is created or a static member is used, so the
        /// handler is added a single time.
        /// </summary>
        static IdEntity()
        {
            ChangingId += (sender, e) =>
                          {
                              if (!e.Handled)
                              {
                                  e.Result = Guid.NewGuid();
                              }
                          };
        }

        public IdEntity()
        {
        }

        public IdEntity(ChangeTracking changeTracking)
            : base(changeTracking)
        {
        }

        public IdEntity(PersistChange persistChange)
            : base(persistChange)
        {
        }

        public IdEntity(PersistChange persistChange, ChangeTracking changeTracking)
            : base(persistChange, changeTracking)
        {
        }
    }
}
