using System;
using System.Collections;

namespace GCS.Objects
{
	/// <summary>
	/// This contains IDs and who owns them.
	/// </summary>
	public class IDNamespace : ICloneable
	{
		/// <summary>
		/// Released IDs are handed out again before new sequential ones, oldest first.
		/// </summary>
		private ArrayList FreedIDs;
		private Hashtable IDUsers;
		private long NextSequentialID;

		/// <summary>
		/// Creates an empty namespace with no history.
		/// </summary>
		public IDNamespace()
		{
			FreedIDs = new ArrayList();
			IDUsers = new Hashtable(1,1F);
			NextSequentialID  = 0;
		}

		/// <summary>
		/// Start copying an old namespace.
		/// </summary>
		public IDNamespace(IDNamespace Other)
		{
			FreedIDs = (ArrayList)Other.FreedIDs.Clone();
			IDUsers = (Hashtable)Other.IDUsers.Clone();
			NextSequentialID = Other.NextSequentialID;
		}

		/// <summary>
		/// Check to see if a certain ID is free.
		/// </summary>
		public bool IsFree(string ID)
		{
			// A null ID counts as free. Take therefore rejects null on its own, and Free(null) and
			// LookupByID(null) do nothing.
			if (ID == null)
			{
				return true;
			} 
			else
			{
				return !IDUsers.Contains(ID);
			}
		}

		/// <summary>
		/// Take a specific ID, if possible, otherwise return false.
		/// </summary>
		public bool Take(UID Taker, string ID)
		{
			if (ID != null)
			{
				if (IsFree(ID))
				{
					// Dropping the ID from the freed list stops TakeNextID from handing it out a
					// second time.
					if (FreedIDs.Contains(ID))
					{
						FreedIDs.Remove(ID);
					}
					// Records the UID's owner, not the UID itself. A UID built without an owner
					// leaves a taken ID whose lookup returns null.
					IDUsers.Add(ID, Taker.Owner);
					return true;
				}
				else
				{
					return false;
				}
			} 
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Free an ID for future use, return false if the ID was not taken.
		/// </summary>
		public bool Free(string ID)
		{
			if (!IsFree(ID))
			{
				IDUsers.Remove(ID);
				FreedIDs.Add(ID);
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Look up the owner of an ID, or null if the ID is free.
		/// </summary>
		public IUIDOwner LookupByID(string ID)
		{
			if (!IsFree(ID))
			{
				return (IUIDOwner)IDUsers[ID];
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Returns the next ID to be assigned and marks it as taken.  Use UID's 
		/// constructor to create one of these things.
		/// </summary>
		public string TakeNextID(UID Taker)
		{
			if (FreedIDs.Count > 0)
			{
				string NextID = (string)FreedIDs[0];
				if (Take(Taker, NextID))
				{
					return NextID;
				}
				else
				{
					return TakeNextID(Taker);
				}
			} 
			else
			{
				// Skips numbers already taken by name. For example, if "3" was claimed through
				// Take, a counter at 3 moves to 4.
				while (!IsFree(Convert.ToString(NextSequentialID)))
				{
					NextSequentialID++;
				}
				string NextID = Convert.ToString(NextSequentialID);
				if (Take(Taker, NextID))
				{
					return NextID;
				}
				else
				{
					return TakeNextID(Taker);
				}
			}
		}

		/// <summary>
		/// Use this to get the collection of owners in this namespace, keyed by ID.
		/// </summary>
		public System.Collections.Hashtable Items 
		{
			get 
			{
				// The live table is returned, so callers see later changes and can alter ownership
				// directly.
				return IDUsers;
			}
		}

		/// <summary>
		/// Returns an ArrayList of the owners in this namespace.
		/// </summary>
		public System.Collections.ArrayList IDArray 
		{
			get 
			{
				// A snapshot copy; later takes and frees do not show up in it.
				return new ArrayList(IDUsers.Values);
			}
		}

		/// <summary>
		/// Create a copy.  IDs are members of allocated UIDs, so not using reference will cause 
		/// weirdness.
		/// </summary>
		public Object Clone()
		{
			// Shallow copy: owners are shared, and existing UIDs still point at the original
			// namespace.
			return new IDNamespace(this);
		}
	}

}
