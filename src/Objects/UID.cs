using System;

namespace GCS.Objects
{
	/// <summary>
	/// A universal (within confines of a simulation state) ID.  Constructing 
	/// one causes it to try to reserve an ID automatically.
	/// Any object in the object tree that is given an ID needs to have its own 
	/// member variable ID, so save space and only create these only for ugly 
	/// objects!
	/// </summary>
	public class UID
	{
		private string myID;
		private IDNamespace myNamespace;
		private IUIDOwner myOwner;

		/// <summary>
		/// If no IUIDOwner is specified, something is wrong already, for debugging purposes.
		/// </summary>
		public UID(IDNamespace Namespace)
		{
			// The namespace records a null owner for this ID.
			myNamespace = Namespace;
			GetNewID();
		}

		/// <summary>
		/// Create a UID from a namespace with an owner
		/// </summary>
		public UID(IDNamespace Namespace, IUIDOwner Owner)
		{
			myNamespace = Namespace;
			myOwner = Owner;
			GetNewID();
		}

		/// <summary>
		/// Create a UID from a namespace with an owner and a suggested ID.  Probably used only for
		/// World generation.
		/// </summary>
		public UID(IDNamespace Namespace, IUIDOwner Owner, string ID)
		{
			myNamespace = Namespace;
			myOwner = Owner;
			// A taken or null suggested ID falls back to the next free one. Callers must read ID
			// rather than assume the suggestion was used.
			if (!SetID(ID))
			{
				GetNewID();
			}
		}

		/// <summary>
		/// So you can write your own Debug.PrintLine(description.ToString()) rather than 
		/// Debug.PrintLine(Description.ID)
		/// Treat this as the name of the object, I suppose...
		/// </summary>
		public override string ToString()
		{
			return myID;
		}

		/// <summary>
		/// Hash by the ID, which is likely to be long and differentiated 
		/// enough from other IDs to reduce collisions.
		/// </summary>
		public override int GetHashCode()
		{
			// The hash follows myID. A UID used as a hashtable key is lost once SetID or GetNewID
			// changes it.
			return myID.GetHashCode();
		}	

		/// <summary>
		/// Ostensibly compares the string equality of IDs.
		/// </summary>
		public bool Equals(UID Other)
		{
			return Other.ID == this.ID;
		}

		/// <summary>
		/// Equal to another Object, if that object is the same ID.
		/// </summary>
		public override bool Equals(Object Other)
		{
			// Compares against Other.ToString(), so a plain string equal to the ID counts as
			// equal. A null argument throws.
			return Other.ToString() == this.ID;
		}

		/// <summary>
		/// Change the ID
		/// </summary>
		public bool SetID(string NewID)
		{
			// The old ID is freed only after the new one is known to be free, so a failed SetID
			// keeps the current ID.
			if (myNamespace.IsFree(NewID))
			{
				myNamespace.Free(myID);
				myNamespace.Take(this,NewID);
				myID = NewID;
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Use a new ID
		/// </summary>
		public void GetNewID()
		{
			// On the first call myID is still null, and freeing null does nothing.
			myNamespace.Free(myID);
			myID = myNamespace.TakeNextID(this);
		}

		public string ID
		{
			get
			{
				return myID;
			}
		}

		public IUIDOwner Owner
		{
			get
			{
				return myOwner;
			}
			set
			{
				myOwner = value;
			}
		}

		public void MoveTo(IDNamespace Namespace)
		{
			// Only repoints the namespace. The ID is neither freed in the old one nor taken in the
			// new one.
			myNamespace = Namespace;
		}

		~UID()
		{
			// The ID stays taken until the garbage collector finalizes this UID. One freed before
			// (Simulator.Remove) may belong to another owner by then, and stays taken.
			if (myNamespace.LookupByID(myID) == myOwner)
			{
				myNamespace.Free(myID);
			}
		}
	}
}
