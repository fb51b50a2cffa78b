/*
 * Binds the generic audit entity to Guid keys, user-name strings and DateTimeOffset timestamps,
 * and installs default value providers for its identity and audit fields. The providers hang off
 * static events, so they apply type-wide, and each one defers to any handler that has already
 * marked the event handled.
 */
namespace Galvetix.Data.Edm
{
	using System;
	using System.Runtime.Serialization;
	using System.Threading;

	[DataContract]
	[Serializable]
	public class AuditEntity : AuditEntity<Guid, String, DateTimeOffset, String, DateTimeOffset?>
	{
		/// <summary>
		/// Runs once before the type is first used, so any handler subscribed later runs after
		/// these defaults.
		/// </summary>
		static AuditEntity()
		{
			ChangingId        += ( _, e ) => { if( !e.Handled )  e.Result = Guid.NewGuid(); };
			// The created-by and updated-by defaults both take the identity name of the current
			// thread's principal.
			ChangingCreatedBy += ( _, e ) => { if( !e.Handled )  e.Result = Thread.CurrentPrincipal.Identity.Name; };
			ChangingCreatedOn += ( _, e ) => { if( !e.Handled )  e.Result = DateTimeOffset.Now; };
			ChangingUpdatedBy += ( _, e ) => { if( !e.Handled )  e.Result = Thread.CurrentPrincipal.Identity.Name; };
			// UpdatedOn is nullable in the base type arguments, yet this default always assigns
			// the current time.
			ChangingUpdatedOn += ( _, e ) => { if( !e.Handled )  e.Result = DateTimeOffset.Now; };
		}

		#region  .ctors
		public AuditEntity() { }
		public AuditEntity( ChangeTracking changeTracking ) : base( changeTracking ) { }
		public AuditEntity( PersistChange persistChange ) : base( persistChange ) { }
		public AuditEntity( PersistChange persistChange, ChangeTracking changeTracking ) : base( persistChange, changeTracking ) { }
		#endregion  // .ctors
	}
}
