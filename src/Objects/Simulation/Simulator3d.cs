using System;
using System.Windows.Forms;
using Irrlicht;
using Irrlicht.Core;
using Irrlicht.Scene;
using Irrlicht.Video;

namespace GCS.Objects.Simulation
{
	/// <summary>
	/// A simulator whose simulatables have scene nodes in the 3D engine's view.
	/// </summary>
	public class Simulator3d : Simulator
	{
		private IrrlichtDevice myView;
		private ICameraSceneNode myCamera;
		private int myLastSceneNodeID;

		public Simulator3d()
		{
			myView = new IrrlichtDevice(DriverType.OPENGL);
			myView.WindowCaption = "GCS 3D";
			myCamera = myView.SceneManager.AddCameraSceneNode(
				null, new Vector3D(0, 30, -40), new Vector3D(0, 0, 0), SceneNodeID());
		}

		public IrrlichtDevice View
		{
			get
			{
				return myView;
			}
		}

		public ICameraSceneNode Camera
		{
			get
			{
				return myCamera;
			}
		}

		/// <summary>
		/// A new scene node id on each call.
		/// </summary>
		public int SceneNodeID()
		{
			return ++myLastSceneNodeID;
		}

		/// <summary>
		/// Warps the simulatable and its scene node to a location if it fits there.
		/// </summary>
		public bool PlaceAt(Simulatable3d Thing, Vector3D NewLocation)
		{
			if (!WillFit(NewLocation, Thing))
			{
				return false;
			}
			Thing.Location = NewLocation;
			Thing.Node.Position = NewLocation;
			return true;
		}

		/// <summary>
		/// True if no other simulatable's node is in the way of the thing's node at a location. The
		/// meshes are unit cubes, so a node fills the box of its Scale around its Position; boxes
		/// that only touch do not collide.
		/// </summary>
		public bool WillFit(Vector3D NewLocation, Simulatable3d Thing)
		{
			foreach (object owner in Simulatables.IDArray)
			{
				Simulatable3d other = owner as Simulatable3d;
				if (other == null || other == Thing || other.Node == null)
				{
					continue;
				}
				Vector3D at = other.Node.Position;
				Vector3D size = other.Node.Scale;
				if (Math.Abs(NewLocation.X - at.X) * 2 < Thing.Node.Scale.X + size.X
					&& Math.Abs(NewLocation.Y - at.Y) * 2 < Thing.Node.Scale.Y + size.Y
					&& Math.Abs(NewLocation.Z - at.Z) * 2 < Thing.Node.Scale.Z + size.Z)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The render loop, until the engine's window is closed. It also handles the forms' events,
		/// since nothing else runs a message loop.
		/// </summary>
		public void DrawWorld()
		{
			while (myView.Run())
			{
				Application.DoEvents();
				myView.VideoDriver.BeginScene(true, true, new Color(0, 0, 0, 0));
				myView.SceneManager.DrawAll();
				myView.VideoDriver.EndScene();
			}
		}
	}
}
