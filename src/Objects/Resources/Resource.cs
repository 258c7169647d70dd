using System;
using System.Collections;
using System.Xml;
using GCS.Objects.Simulation;
namespace GCS.Objects.Resources
{
	/// <summary>
	/// Holds stuff for a unique thing (metadata, etc).
	/// </summary>
	public class Resource : IUIDOwner
	{
		private UID myUID;
		private string myMetafile;
		private string myTargetType;
		public string Description;
		private Hashtable myDefaultAttributes;
		private ArrayList myDefaultActions;
		private ResourceManager myResMan;

		/// <summary>
		/// Fires off the process for loading the resource.  In an ideal world,
		/// the constructor's argument could be generic.
		/// </summary>
		public Resource(string Metafile, ResourceManager ResMan)
		{
			myResMan = ResMan;
			myMetafile = Metafile;
			LoadMetadata();
		}

		/// <summary>
		/// Reads myMetafile and fills in the UID for myUID, and sets a table of initial attributes.
		/// Simple XML file so I don't have to worry about building documents and shit.
		/// </summary>
		private void LoadMetadata()
		{
			XmlDocument MetaDoc = new XmlDocument();
			// No external entities or DTDs are fetched while loading.
			MetaDoc.XmlResolver = null;
			MetaDoc.Load(myMetafile);
			// A missing object element or attribute throws NullReferenceException. If the id is
			// taken, another ID is assigned.
			myUID = new UID(myResMan.Namespace, this, MetaDoc.SelectSingleNode("object").Attributes["id"].Value);
			myTargetType = MetaDoc.SelectSingleNode("object").Attributes["type"].Value;
			Description = MetaDoc.SelectSingleNode("object/description").InnerText;
			myDefaultAttributes = new Hashtable();
			foreach (XmlNode thisProperty in MetaDoc.SelectNodes("object/attributes/attribute"))
			{
				// A repeated attribute name throws, because Hashtable.Add rejects duplicate keys.
				myDefaultAttributes.Add(thisProperty.Attributes["name"].Value, thisProperty.Attributes["value"].Value);
			}
			// Set after the XML attributes so they override same-named entries. The type is the
			// assigned ID, the directory the metafile's folder; for example, "Objects3d/crate/crate.xml"
			// gives directory "Objects3d/crate/".
			myDefaultAttributes["objecttype"] = myUID.ID;
			myDefaultAttributes["directory"] = System.IO.Path.GetDirectoryName(myMetafile) + "/";
			// Actions definition
			myDefaultActions = new ArrayList();
			foreach (XmlNode action in MetaDoc.SelectNodes("object/actions/action"))
			{
				myDefaultActions.Add(action.Attributes["name"].Value);
			}
		}

		public void Type(BaseSimulatable thing)
		{
			foreach (System.Collections.DictionaryEntry defaultAttribute in myDefaultAttributes)
			{
				// The indexer overwrites any existing value for the same key on the entity.
				thing.State[defaultAttribute.Key] = defaultAttribute.Value;
			}
			if (thing.capabilities.Contains("scripted"))
			{
				ScriptedSimulatable NewScriptedThing = (ScriptedSimulatable)thing;
				// Every entity typed from this resource shares this one list, so changing one
				// entity's Actions changes them all.
				NewScriptedThing.Actions = myDefaultActions; 
			}
		}

		public UID ID
		{
			get
			{
				return myUID;
			}
		}
	}
}
