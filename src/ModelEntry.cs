/*
 * Describes one model entry, offline or online, and fills itself from a JSON object.
 */
using UnityEngine;
using System;
using SimpleJSON;

public class ModelEntry : ICloneable {

  public string description;
  public string image;
  public string path;
  public string order_script = string.Empty;
  public string order_mail = string.Empty;
  public string canPurchase = "0";
  public string requiresMailAddresses = "1";
	public string admin = "0";
	public string toolkit = "0";
  public string projectName = string.Empty;
  public string category = string.Empty;
  public Texture2D tex;

	public string server;
	public string company;
  public string company_id;
  public string node_id;
  public string parent_id;
  public string node_type;
  public bool isOnline;

	public ModelEntry() {
	}
	
	public void FromJSON(string jsonText, bool onlineMode) {
    var node = JSON.Parse (jsonText);
    // Every field is overwritten from the JSON, including canPurchase and requiresMailAddresses,
    // so their initial defaults only hold for entries filled another way, such as the offline XML
    // parser.
    description = node ["description"];
    image = node ["image"];
    path = node ["path"];
    order_script = node ["order_script"];
    order_mail = node ["order_mail"];
    canPurchase = node ["canPurchase"];
    requiresMailAddresses = node ["requiresMailAddresses"];
    // Extra fields - not in offline data - created by JSON data
		server = node ["server"];
		company = node ["company"];
		toolkit = node ["toolkit"];
    projectName = node ["projectName"];
    category = node ["category"];
    company_id = node ["company_id"];
    node_id = node ["node_id"];
    parent_id = node ["parent_id"];
    node_type = node ["node_type"];
    isOnline = onlineMode;
    // The admin flag is read only for online entries whose node type is "flat"; all other entries
    // get "0".
    if (isOnline && node_type == "flat")
      admin = node ["admin"];
    else
      admin = "0";

	}

	/// <summary>
	/// This is a shallow copy: the clone shares the same Texture2D object as the original.
	/// </summary>
	public object Clone() {
		return MemberwiseClone();
	}
}
