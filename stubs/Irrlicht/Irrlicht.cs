// STAND-IN for the Irrlicht .NET 3D engine, a renderer that no package registry serves.
// It holds only the members that program B calls. The device opens a plain window with its
// caption and draws nothing; scene nodes keep what is set on them; meshes and textures are
// only looked up as files.
using System.Collections;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Irrlicht.Core;
using Irrlicht.Scene;
using Irrlicht.Video;

namespace Irrlicht
{
	/// <summary>
	/// The engine: a window, a scene manager and a video driver.
	/// </summary>
	public class IrrlichtDevice
	{
		private Form myWindow;
		private bool myClosed;

		public IrrlichtDevice(DriverType Driver)
		{
			SceneManager = new ISceneManager();
			VideoDriver = new IVideoDriver();
			myWindow = new Form();
			myWindow.ClientSize = new System.Drawing.Size(640, 480);
			myWindow.FormClosed += delegate { myClosed = true; };
			myWindow.Show();
		}

		public ISceneManager SceneManager { get; private set; }

		public IVideoDriver VideoDriver { get; private set; }

		public string Version
		{
			get { return "stand-in"; }
		}

		public string WindowCaption
		{
			get { return myWindow.Text; }
			set { myWindow.Text = value; }
		}

		/// <summary>
		/// False once the window is closed or gone, or CloseDevice ran. Under Mono an exception
		/// in an event handler destroys the forms without raising FormClosed.
		/// </summary>
		public bool Run()
		{
			return !myClosed && !myWindow.IsDisposed;
		}

		public void CloseDevice()
		{
			myClosed = true;
			myWindow.Close();
		}
	}
}

namespace Irrlicht.Core
{
	public struct Vector3D
	{
		public float X;
		public float Y;
		public float Z;

		public Vector3D(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}
	}
}

namespace Irrlicht.Video
{
	public enum DriverType { OPENGL }

	public enum MaterialFlag { LIGHTING }

	public struct Color
	{
		public int A, R, G, B;

		public Color(int a, int r, int g, int b)
		{
			A = a; R = r; G = g; B = b;
		}
	}

	public struct Colorf
	{
		public float R, G, B;

		public Colorf(float r, float g, float b)
		{
			R = r; G = g; B = b;
		}
	}

	public class ITexture
	{
		public readonly string Path;

		public ITexture(string path)
		{
			Path = path;
		}
	}

	public class IVideoDriver
	{
		/// <summary>
		/// The texture of an image file, or null if there is no such file.
		/// </summary>
		public ITexture GetTexture(string path)
		{
			return File.Exists(path) ? new ITexture(path) : null;
		}

		public void BeginScene(bool backBuffer, bool zBuffer, Color color)
		{
		}

		/// <summary>
		/// Nothing is drawn; the pause stands for the time a frame takes.
		/// </summary>
		public void EndScene()
		{
			Thread.Sleep(10);
		}
	}
}

namespace Irrlicht.Scene
{
	public class IAnimatedMesh
	{
		public readonly string Path;

		public IAnimatedMesh(string path)
		{
			Path = path;
		}
	}

	public class ISceneNode
	{
		public readonly ISceneNode Parent;
		public readonly int ID;
		public Vector3D Position;
		public Vector3D Rotation;
		public Vector3D Scale = new Vector3D(1, 1, 1);
		public bool AutomaticCulling = true;
		public readonly Hashtable Textures = new Hashtable();
		public readonly Hashtable MaterialFlags = new Hashtable();

		public ISceneNode(ISceneNode parent, int id)
		{
			Parent = parent;
			ID = id;
		}

		public void SetMaterialTexture(int layer, ITexture texture)
		{
			Textures[layer] = texture;
		}

		public void SetMaterialFlag(MaterialFlag flag, bool value)
		{
			MaterialFlags[flag] = value;
		}
	}

	public class IAnimatedMeshSceneNode : ISceneNode
	{
		public readonly IAnimatedMesh Mesh;

		public IAnimatedMeshSceneNode(IAnimatedMesh mesh, ISceneNode parent, int id) : base(parent, id)
		{
			Mesh = mesh;
		}
	}

	public class ILightSceneNode : ISceneNode
	{
		public Colorf Color;
		public float Radius;

		public ILightSceneNode(ISceneNode parent, int id) : base(parent, id)
		{
		}
	}

	public class ICameraSceneNode : ISceneNode
	{
		public Vector3D Target;

		public ICameraSceneNode(ISceneNode parent, int id) : base(parent, id)
		{
		}
	}

	public class ISceneManager
	{
		/// <summary>
		/// The mesh of a model file, or null if there is no such file.
		/// </summary>
		public IAnimatedMesh GetMesh(string path)
		{
			return File.Exists(path) ? new IAnimatedMesh(path) : null;
		}

		public IAnimatedMeshSceneNode AddAnimatedMeshSceneNode(IAnimatedMesh mesh, ISceneNode parent, int id)
		{
			return new IAnimatedMeshSceneNode(mesh, parent, id);
		}

		public ILightSceneNode AddLightSceneNode(ISceneNode parent, Vector3D position, Colorf color, float radius, int id)
		{
			ILightSceneNode light = new ILightSceneNode(parent, id);
			light.Position = position;
			light.Color = color;
			light.Radius = radius;
			return light;
		}

		public ICameraSceneNode AddCameraSceneNode(ISceneNode parent, Vector3D position, Vector3D lookAt, int id)
		{
			ICameraSceneNode camera = new ICameraSceneNode(parent, id);
			camera.Position = position;
			camera.Target = lookAt;
			return camera;
		}

		public void DrawAll()
		{
		}
	}
}
