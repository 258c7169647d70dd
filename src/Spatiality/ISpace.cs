namespace GCS.Spatiality
{
	/// <summary>
	/// The bounds of an <see cref="ISpatial"/>.
	/// </summary>
	public interface ISpace
	{
	}
}
