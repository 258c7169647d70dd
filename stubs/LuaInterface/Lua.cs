// STAND-IN for LuaInterface, the .NET binding of Lua that no package registry serves. It holds the
// members that program B calls and hands each one on to the served NLua package, which runs real
// Lua 5.4 (on Linux through Debian's Lua library: see lua54.config).
using System;
using System.Runtime.InteropServices;

namespace LuaInterface
{
	public class Lua
	{
		private readonly NLua.Lua myLua = new NLua.Lua();

		/// <summary>
		/// NLua opens Lua's libraries, which its bridge to .NET objects is built on. These two load a
		/// library again through Lua's own opener.
		/// </summary>
		public void OpenBaseLib()
		{
			Open("_G", luaopen_base);
		}

		public void OpenMathLib()
		{
			Open("math", luaopen_math);
		}

		/// <summary>
		/// A global: .NET objects go to Lua as references, so a script changes the object itself.
		/// </summary>
		public object this[string fullPath]
		{
			get { return myLua[fullPath]; }
			set { myLua[fullPath] = value; }
		}

		public object[] DoFile(string fileName)
		{
			return myLua.DoFile(fileName);
		}

		public void Dispose()
		{
			myLua.Dispose();
		}

		private void Open(string name, KeraLua.LuaFunction opener)
		{
			myLua.State.RequireF(name, opener, true);
			myLua.State.Pop(1);
		}

		[DllImport("lua54", CallingConvention = CallingConvention.Cdecl)]
		private static extern int luaopen_base(IntPtr state);

		[DllImport("lua54", CallingConvention = CallingConvention.Cdecl)]
		private static extern int luaopen_math(IntPtr state);
	}
}
