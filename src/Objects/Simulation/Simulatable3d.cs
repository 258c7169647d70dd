using System;
using Irrlicht;
using Irrlicht.Core;
using Irrlicht.Video;
using Irrlicht.Scene;

namespace GCS.Objects.Simulation
{
	/// <summary>
	/// This class is meant to act as a simulatable that has a 3D representation.
	/// </summary>
	public class Simulatable3d : ScriptedSimulatable
	{
		private Simulator3d myWorld;
		public ISceneNode Node;

		/// <summary>
		/// Standard constructor that adds this to a world and types it from a resource, which
		/// supplies the mesh and texture paths.
		/// </summary>
		/// <param name="World"></param>
		/// <param name="Type"></param>
		public Simulatable3d(Simulator3d World, Resources.Resource Type) : base(World)
		{
			myWorld = World;
			capabilities.Add("3d");
			// Typing must come before the MeshPath, Location, Rotation and Scale reads below,
			// because those values come from the resource's attributes.
			Type.Type(this);
			IAnimatedMesh mesh = myWorld.View.SceneManager.GetMesh(MeshPath);
			if (mesh == null)
			{
				// Thrown after registration with the world, so a failed construction first takes
				// this entity out of it again.
				myWorld.Remove(this);
				throw new Exception("Mesh Not Found!");
			}
			Node = myWorld.View.SceneManager.AddAnimatedMeshSceneNode(
				mesh, null, myWorld.SceneNodeID());
			Node.Position = Location;
			Node.Rotation = Rotation;
			Node.Scale = Scale;
			Node.SetMaterialTexture( 0, myWorld.View.VideoDriver.GetTexture( TexturePath ));
			Node.SetMaterialFlag( MaterialFlag.LIGHTING, true );
			// Culling is off, so the node is drawn even when its bounds are out of view.
			Node.AutomaticCulling = false;

			capabilities.Add("3d");
		}

		/// <summary>
		/// Bare constructor if you need a 3d simulatable.
		/// </summary>
		public Simulatable3d()
		{
			capabilities.Add("3d");
		}

		/// <summary>
		/// The location of the node.
		/// </summary>
		public Vector3D Location
		{
			get
			{
				float x = (float)Convert.ToDouble(myState["xlocation"]);
				float y = (float)Convert.ToDouble(myState["ylocation"]);
				float z = (float)Convert.ToDouble(myState["zlocation"]);
				return new Vector3D( x,y,z );
			}
			set
			{
				// Writes the current State directly. If this runs between DetermineNextState and
				// AdoptNextState, the adopted next state overwrites it.
				myState["xlocation"] = value.X;
				myState["ylocation"] = value.Y;
				myState["zlocation"] = value.Z;
			}
		}

		/// <summary>
		/// The rotation of the node. 
		/// </summary>
		public Vector3D Rotation
		{
			get
			{
				// Convert.ToDecimal throws OverflowException for NaN, infinity or values outside
				// decimal range, unlike the location getter.
				float x = (float)Convert.ToDecimal(myState["xrotation"]);
				float y = (float)Convert.ToDecimal(myState["yrotation"]);
				float z = (float)Convert.ToDecimal(myState["zrotation"]);
				return new Vector3D( x,y,z );
			}
			set
			{
				myState["xrotation"] = value.X;
				myState["yrotation"] = value.Y;
				myState["zrotation"] = value.Z;
			}
		}

		/// <summary>
		/// The scale of the node.
		/// </summary>
		public Vector3D Scale
		{
			get
			{
				// Missing scale keys convert to 0, which collapses the node to zero size.
				float x = (float)Convert.ToDecimal(myState["xscale"]);
				float y = (float)Convert.ToDecimal(myState["yscale"]);
				float z = (float)Convert.ToDecimal(myState["zscale"]);
				return new Vector3D( x,y,z );
			}
			set
			{
				myState["xscale"] = value.X;
				myState["yscale"] = value.Y;
				myState["zscale"] = value.Z;
			}
		}

		public Vector3D IrrVector()
		{
			return new Vector3D(0,0,0);
		}

		public Vector3D IrrVector(float x, float y, float z)
		{
			return new Vector3D(x,y,z);
		}

		/// <summary>
		/// Warp to a new location if there is nothing there
		/// </summary>
		/// <param name="newLocation"></param>
		public void PopTo(Vector3D newLocation)
		{
			myWorld.PlaceAt(this, newLocation);
		}

		/// <summary>
		/// Check to see if the MeshPath mesh will fit in a location.
		/// </summary>
		/// <param name="newLocation"></param>
		public bool WillFit(Vector3D newLocation)
		{
			return myWorld.WillFit(newLocation, this);
		}

		public override void AdoptNextState()
		{
			base.AdoptNextState();
			// Resyncs the scene node from the adopted state so script changes appear on screen.
			// Requires Node, which only the resource constructor sets.
			Node.Position = Location;
			Node.Rotation = Rotation;
			Node.Scale = Scale;
		}


		public void Illuminate(float radius)
		{
			// The light is a child of Node at its origin, so it moves with the entity.
			myWorld.View.SceneManager.AddLightSceneNode(
				Node, 
				new Vector3D(0,0,0),
				new Colorf(255,255,255),radius,myWorld.SceneNodeID());
			// The node itself is then drawn unlit, ignoring scene lights.
			Node.SetMaterialFlag( MaterialFlag.LIGHTING, false );
		}

		/// <summary>
		/// The path to a 3d mesh we can use to represent this simulatable.
		/// </summary>
		public string MeshPath
		{
			get
			{
				if (myState.ContainsKey("mesh"))
				{
					// The file name is relative to "directory". For example, "Objects3d/crate/"
					// plus "crate.obj" gives "Objects3d/crate/crate.obj".
					return (string)myState["directory"] + (string)myState["mesh"];
				}
				else
				{
					return null;
				}
			}
		}

		public string TexturePath
		{
			get
			{
				if (myState.ContainsKey("texture"))
				{
					return (string)myState["directory"] + (string)myState["texture"];
				}
				else
				{
					return null;
				}
			}
		}

	}
}
