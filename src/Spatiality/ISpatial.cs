using Irrlicht.Core;

namespace GCS.Spatiality
{
    /// <summary>
    /// Interface that defines the needs of an object that can move, collide, and otherwise
    /// interact within a space.
    /// </summary>
    public interface ISpatial
    {
        /// <summary>
        /// Determines whether another <see cref="ISpatial"/> intersects this one.
        /// </summary>
        /// <param name="other">The second spatial object.</param>
        bool Intersects(ISpatial other);

        /// <summary>
        /// Determines whether another <see cref="ISpatial"/> is contained inside this one.
        /// </summary>
        /// <param name="other">The second spatial object.</param>
        bool Contains(ISpatial other);

        /// <summary>
        /// Determines whether another <see cref="ISpatial"/> contains this one.
        /// </summary>
        /// <param name="other">The second spatial object.</param>
        bool IsContainedBy(ISpatial other);

        /// <summary>
        /// Moves, or checks a move of, this object within its space.  The offset is the amount that the object will move,
        /// relative to its current position.
        /// </summary>
        /// <param name="offset">The offset of the move.</param>
        /// <param name="SmoothMove">If true, the object will emulate smooth movement.</param>
        
        bool CanMove(Vector3D offset, bool SmoothMove);

        /// <summary>
        /// Performs the move that CanMove only tests, taking the same offset and smoothing flag.
        /// The result reports whether the move happened. A caller can test with CanMove first and
        /// then commit with the same arguments.
        /// </summary>
        bool Move(Vector3D offset, bool SmoothMove);

        /// <summary>
        /// The <see cref="ISpace"/> that describes the bounds of this <see cref="ISpatial"/>.
        /// </summary>
        ISpace Space { get; }

        /// <summary>
        /// This <see cref="ISpatial"/>'s position in 3D space.
        /// </summary>
        Vector3D Position { get; }
        /// <summary>
        /// This object's facing in 3D space, held as a Vector3D like Position. Together with
        /// Position and Space it describes where the object sits and what region it covers.
        /// </summary>
        Vector3D Orientation { get; }
    }
}
