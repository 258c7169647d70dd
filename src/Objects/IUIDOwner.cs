namespace GCS.Objects
{
	/// <summary>
	/// Something that owns a UID in an IDNamespace.
	/// </summary>
	public interface IUIDOwner
	{
		UID ID { get; }
	}
}
