/*
 * Keeps shared static state for the model lists: offline entries parsed from an XML file with
 * their preview images, online entries parsed from JSON, and the admin flag. ParseCredentials
 * stores the admin flag in PlayerPrefs, and ParseJSON falls back to it when the online list is
 * empty. The Find methods return indices into these lists.
 */
using System;
using System.Collections.Generic;
 
using System.IO;
using System.Linq;
using UnityEngine;
using SimpleJSON;
using System.Xml.Linq;

public class DataModule {
	static public string offlinePath;
	static public string onlinePath;

	static public string offlineXML = string.Empty;
	static public string onlineXML = string.Empty;
  static public List<ModelEntry> allOfflineItems = new List<ModelEntry> ();
  static public List<ModelEntry> offlineItems = new List<ModelEntry> ();
  static public List<ModelEntry> onlineItems = new List<ModelEntry> ();
	static public bool isOnline = false;
	static public bool isOffline = false;
	static public bool validLogin = false;
	static public string lastBuild = string.Empty;
	static public int lastIndex = 0;

	static public bool isAdmin = false;
  static public List<ModelEntry> items;

  static public bool filterRequired = false;
  static public string onlineFilter = string.Empty;
  static public string offlineFilter = string.Empty;
  static public MenuTree menuTree;


	static public LoginData loginData;
	static public Credentials credentials;

	static public void ReadOfflineXML(string fileName) {
		offlineXML = string.Empty;
    allOfflineItems.Clear();
    offlineItems.Clear ();
		offlineXML = File.ReadAllText (fileName);
		// Copies the string's UTF-16 code units into bytes so GLB.ContainsBOM can inspect them;
		// when it reports a mark, the first character is dropped.
		byte[] bytes = new byte[offlineXML.Length * sizeof(char)];
		System.Buffer.BlockCopy(offlineXML.ToCharArray(), 0, bytes, 0, bytes.Length);
		if (GLB.ContainsBOM(bytes))
			offlineXML = offlineXML.Substring (1, offlineXML.Length -1);

		if (ParseOfflineXML (offlineXML)) {
			// Textures are loaded only for the filtered entries, with image paths resolved against
			// offlinePath; LoadImage resizes the 1x1 placeholder to the decoded image.
			for (int i = 0; i < DataModule.offlineItems.Count; i++) {
				string curMedia = GLB.CombinePath(offlinePath, DataModule.offlineItems [i].image);
				bytes = File.ReadAllBytes (curMedia);
        DataModule.offlineItems[i].tex = new Texture2D(1,1);
        DataModule.offlineItems[i].tex.LoadImage (bytes);
			}
		}
  }
	static public bool ParseOfflineXML (string txt) {
		bool ret = false;
		if (txt.Length > 0) {
			try {
				XDocument doc = XDocument.Parse (txt);
				if (doc != null) {
					XElement root = doc.Root;
					if (root != null) { // Check if document contained root element
						// Each direct child of the root is one entry. Name, Image and URL are
						// required, since a missing one throws; the other attributes fall back to
						// the defaults in the else branches.
						var mt = from p in root.Elements () select p;
          foreach (var itm in mt) {
							ModelEntry me = new ModelEntry ();
							me.isOnline = false;
							me.description = itm.Attribute ("Name").Value;
							me.image = itm.Attribute ("Image").Value;
							me.path = itm.Attribute ("URL").Value;
							if (itm.Attribute ("company") != null)
								me.company = itm.Attribute ("company").Value;
							else
								me.company = string.Empty;
							if (itm.Attribute ("order_script") != null)
								me.order_script = itm.Attribute ("order_script").Value;
							else
								me.order_script = string.Empty;
							if (itm.Attribute ("order_mail") != null)
								me.order_mail = itm.Attribute ("order_mail").Value;
							else
								me.order_mail = string.Empty;
							if (itm.Attribute ("requiresMailAddresses") != null)
								me.requiresMailAddresses = itm.Attribute ("requiresMailAddresses").Value;
							else
								me.requiresMailAddresses = "1";
							if (itm.Attribute ("purchase") != null)
                me.canPurchase = itm.Attribute ("purchase").Value;
							else
                me.canPurchase = "0";
							if (itm.Attribute ("Toolkit") != null)
                me.toolkit = itm.Attribute ("Toolkit").Value;
							else
                me.toolkit = "0";
              if (itm.Attribute ("Projectname") != null)
                me.projectName = itm.Attribute ("Projectname").Value;
              else
                me.projectName = string.Empty;
							if (itm.Attribute ("server") != null)
								me.server = itm.Attribute ("server").Value;
							else
								me.server = string.Empty;
              // With a filter set, only entries whose Projectname equals it exactly are listed;
              // without one, only entries with no Projectname are. For example, with an empty
              // filter and Projectname "A", the entry lands only in allOfflineItems.
              if (GLB.filter.Length > 0) {
                if (me.projectName.Equals(GLB.filter)) {
                  offlineItems.Add (me);
                }
              } else {
                if (me.projectName.Length == 0)
                  offlineItems.Add (me);
              }

              allOfflineItems.Add (me);
						}
						ret = true;
					}
				}
			}
			catch {
			}
		}
		// Returns false for empty text or on any exception, and entries added before the exception
		// stay in the lists.
		return ret;
	}
	static public bool ParseJSON (string json, bool online) {
		isAdmin = false;
		onlineItems.Clear ();
		ModelEntry me;
		var listElements = JSON.Parse (json);
		// Each element is turned back into JSON for ModelEntry.FromJSON, then server and company
		// are overwritten from GLB.loginData. isAdmin ends true if any entry has admin "1".
		if (listElements.Count > 0) { // contains model entries
			for (int i = 0; i < listElements.Count; i++) {
				me = new ModelEntry ();
				string node = listElements[i].ToJSON(0);
				me.FromJSON (node, online);
				me.server = GLB.loginData.server;
				me.company = GLB.loginData.company;
				onlineItems.Add (me);
				if (me.admin == "1")
					isAdmin = true;
			}
			return true;
		} else {
      // An empty list returns false and takes the admin flag that ParseCredentials stored.
      isAdmin = PlayerPrefs.GetInt ("IsAdminAccount") == 1;
			Debug.Log ("No data - read isAdmin from profile");
		}
		return false;
	}


	static public bool ParseCredentials (string json) {
    credentials = null;
    var node = JSON.Parse (json);
    // Only a result with exactly one element is accepted; otherwise credentials stays null.
    if (node.Count == 1) {
      credentials = new Credentials ();
			credentials.FromJSON(node [0].ToJSON(0)); 
      // Stores 1 or 0, so a later ParseJSON with no entries can still set isAdmin.
      PlayerPrefs.SetInt ("IsAdminAccount", Convert.ToInt32 (credentials.isAdmin));
			PlayerPrefs.Save ();
      return true;
    }
    return false;
	}


  
	static public int FindAllOffline(string path) {
    int ret = -1;
    // Returns the first index whose path matches ignoring case, or -1, searching the unfiltered
    // list.
    for (int i = 0; i < DataModule.allOfflineItems.Count; i++) {
      if (DataModule.allOfflineItems [i].path.ToLower () == path.ToLower ()) {
        ret = i;
        break;
      }
    }
		return ret;
	}

	static public int FindOnline(string path) {
    int ret = -1;
    for (int i = 0; i < DataModule.onlineItems.Count; i++) {
      if (DataModule.onlineItems [i].path.ToLower () == path.ToLower ()) {
        ret = i;
        break;
      }
    }
		return ret;
	}


  /// <summary>
  /// menuTree must be set first. Local entries get the "&lt;offline&gt;" marker and cloud entries
  /// get the texture name, so AddCloudEntry needs a non-null tex.
  /// </summary>
  static public void AddLocalEntry(ModelEntry entry) {
    new MenuNode (menuTree.local, entry.description, MenuNodeType.data, -1, entry.tex, "<offline>", entry, false);
  }

  static public void AddCloudEntry(ModelEntry entry) {
    new MenuNode (menuTree.cloud, entry.description, MenuNodeType.data, -1, entry.tex, entry.tex.name, entry, true);
  }
}
