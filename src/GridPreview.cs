/*
 * Builds a flat preview mesh with one quad for each map cell whose type is not negative. Quads are
 * coloured from the map's palette when the map is coloured, and white otherwise. The mesh is
 * scaled to fit maxSize and centred on the local origin. Awake creates the mesh and its lists, so
 * setMap must not run before Awake.
 */
using UnityEngine;
using System.Collections.Generic;


[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]

public class GridPreview: MonoBehaviour
{
	
	Mesh mesh;
	
	public float maxSize = 0.125f;
	public float extraFramePixels = 4;
	
	GameMap gameMap;
	
	List<Vector3> verts;
	List<int> tris;
	List<Color> cols;
	
	GameGrid grid;

	
	float tileSize;
	
	Camera mainCamera;
	
	float pixelsToWorld;
	
	// Use this for initialization
	void Awake ()
	{
		verts = new List<Vector3>();
		tris = new List<int>();
		cols = new List<Color>();
		mesh = new Mesh();
		MeshFilter mf = base.GetComponent (typeof(MeshFilter)) as MeshFilter;
		mf.sharedMesh = mesh;
		

		mainCamera = Camera.main;
		// World units per screen pixel for an orthographic view, which is twice orthographicSize
		// high; size 5 over 1000 pixels gives 0.01.
		pixelsToWorld = (mainCamera.orthographicSize * 2) / mainCamera.pixelHeight;
	}
	
	void Start()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	public void setMap(GameMap aMap, GameGrid grid)
	{
		gameMap = aMap;
		this.grid = grid;
		generateMesh();
	}
	
	
	void generateMesh()
	{
		mesh.Clear();
		verts.Clear();
		tris.Clear();
		cols.Clear();

		Vector3 offset = Vector3.zero;
		
		// The longer map side spans maxSize; a 10x5 map with maxSize 0.125 gives 0.0125 per cell.
		tileSize = maxSize / Mathf.Max(gameMap.width, gameMap.height);
		
		offset.x = -gameMap.width*0.5f * tileSize;
		offset.y = -gameMap.height*0.5f * tileSize;
		
		for (int y = 0; y < gameMap.height; y++) {
			for (int x = 0; x < gameMap.width; x++) {
				// Rows are read flipped, so map row 0 lands at the top.
				int type = gameMap.getMapData(x, gameMap.height-1 - y);
				if (type >= 0) {
					
					int index = verts.Count; // the index
					
					verts.Add(new Vector3(x*tileSize, 	  y*tileSize,    0) + offset);
					verts.Add(new Vector3((x+1)*tileSize, y*tileSize,    0) + offset);
					verts.Add(new Vector3((x+1)*tileSize,(y+1)*tileSize,    0) + offset);
					verts.Add(new Vector3(x*tileSize,  (y+1)*tileSize,    0) + offset);
					
					tris.Add(index+2);
					tris.Add(index+1);
					tris.Add(index);
					
					tris.Add(index);
					tris.Add(index+3);
					tris.Add(index+2);
					
					Color c = Color.white;
					if (gameMap.isColored) {
						c = gameMap.palette[type];
					}
					
					cols.Add(c);
					cols.Add(c);
					cols.Add(c);
					cols.Add(c);
				}
			}
		}
		
		mesh.vertices = verts.ToArray();
		mesh.colors = cols.ToArray();
		
		// Set after the vertices, because the triangles index into them.
		mesh.triangles = tris.ToArray();
		updateFrames();
	}
	
	void updateFrames()
	{
	}
	
	
}
