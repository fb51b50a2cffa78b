using System.Runtime.Serialization;

namespace Galvetix.Data.Edm
{
    /// <summary>
    /// What saving an entity must do with it.
    /// </summary>
    [DataContract]
    public enum PersistChange
    {
        /// <summary>A loaded entity, unchanged since.</summary>
        [EnumMember]
        None,

        /// <summary>A new entity.</summary>
        [EnumMember]
        Insert,

        /// <summary>A loaded entity, changed since.</summary>
        [EnumMember]
        Update,

        /// <summary>An entity marked for deletion.</summary>
        [EnumMember]
        Delete,
    }
}
