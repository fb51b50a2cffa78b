using System.Runtime.Serialization;

namespace Galvetix.Data.Edm
{
    /// <summary>
    /// Whether entities stamp their ids and audit values and mark themselves changed.
    /// </summary>
    [DataContract]
    public enum ChangeTracking
    {
        [EnumMember]
        Disabled,

        [EnumMember]
        Enabled,
    }
}
