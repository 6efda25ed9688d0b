/*
 * Builds the menu's folder tree. MenuNode links each new node into its parent's child list when it
 * is constructed, and MenuTree creates a fixed root with a cloud folder and a local folder, the
 * latter captioned from the LNG table. MenuTree also keeps a flat globalItems list, filled by its
 * constructor and Add, separate from the parent-child links. Lookups, texture assignment and debug
 * dumps walk the tree recursively, depth first, from a given node.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A node is a folder (structure) or a model (data).
/// </summary>
public enum MenuNodeType
{
	data,
	structure
}

public class MenuNode
{
	private MenuNode()
	{
	}


	public MenuNode(MenuNode parent,
		string caption,
		MenuNodeType nodeType,
		int id,
		Texture2D tex,
		string textureName,
		ModelEntry modelEntry,
		bool isOnline)
	{
		this.parent=parent;

		if (parent !=null)
			parentId = parent.nodeId;

		nodeId = id;
		this.caption=caption;
		this.nodeType=nodeType;
		texture=tex;
		this.textureName=textureName;
		this.modelEntry = modelEntry;
		this.isOnline = isOnline;

		// Constructing a node is enough to place it in the tree. The parent's isOnline is then
		// overwritten with this child's flag, so the last child added wins: cloud (true) followed
		// by local (false) leaves root.isOnline false.
		if(this.parent !=null){
			this.parent.items.Add(this);
			this.parent.isOnline = isOnline;
		}

	}

	public MenuNode parent;
	public int nodeId=-1;
	public int parentId=-1;	
	public string caption=string.Empty;
	public bool expanded=false;
	public MenuNodeType nodeType;
	public Texture2D texture;
	public string textureName;
	public ModelEntry modelEntry;
	public bool isOnline=false;

	public Dictionary<string,string> attributes = new Dictionary<string,string>();

	public bool visible=true;

	public List<MenuNode> items=new List<MenuNode>();
}


	public class MenuTree
	{			
	public MenuNode root=null;
	public MenuNode selected=null;

	public const int ROOT=0;
	public const int CLOUD=1;
	public const int LOCAL=2;
	public MenuNode cloud;
	public MenuNode local;

	public List<MenuNode> globalItems = new List<MenuNode>();
	public List<MenuNode> items = new List<MenuNode>();

	public MenuTree(Texture2D folderTexture)
	{
		this.root=null;
		this.selected=null;
		this.globalItems.Clear();
		this.items.Clear();

		LNG.Init();

		if (root==null)
		{			
			// Ids 0 to 2 belong to ROOT, CLOUD and LOCAL. NodeById returns the first match in
			// depth-first order, so a later node reusing one of these ids is never found.
			root=new MenuNode(null,"root",MenuNodeType.structure,ROOT, null,"<folder>",null,false);
			root.expanded=true;
			cloud = new MenuNode(root,"Cloud",MenuNodeType.structure,CLOUD, folderTexture, "<folder>",null,true);
			local  = new MenuNode(root,LNG.Get("MNU_OFFLINE","Local"),MenuNodeType.structure,LOCAL, folderTexture, "<folder>",null,false);


			globalItems.Add(this.root);
			globalItems.Add(this.cloud);
			globalItems.Add(this.local);
			selected=root;
		}

	}		

	public void Add(MenuNode newNode)
	{
		globalItems.Add(newNode);
	}	

	public MenuNode NodeById(MenuNode parent,int id)
	{		
		if (parent.nodeId == id)
			return parent;			

		MenuNode result=null;
		
		for (int i=0;i<parent.items.Count;i++)
		{
			result = NodeById(parent.items[i],id);
			if (result!=null)
				return result;			
		}
		return null;
	}
	public void DumpNodesAll(MenuNode parent,string path)
	{						
		Debug.Log(path);
		for (int i=0;i<parent.items.Count;i++)		
			this.DumpNodesAll(parent.items[i],path+parent.items[i].caption+"/");				
	}

	public void ApplyTextureOnNodes(MenuNode parent,Texture2D tex,string texName)
	{		
		if (parent.textureName==texName)
			parent.texture=tex;

		for (int i=0;i<parent.items.Count;i++)		
			ApplyTextureOnNodes(parent.items[i],tex,texName);		
	}	

	public void DumpSelected()
	{	
		Debug.Log ("id="+this.selected.nodeId + " ,parent=" + this.selected.parentId + ", caption=" + this.selected.caption);
		if (this.selected.items.Count>0)
		{
			for (int i=0;i<this.selected.items.Count;i++)
				Debug.Log ("  child="+ this.selected.items[i].caption + ", nodeType=" +this.selected.items[i].nodeType);
		}
		
	}

}
