using UnityEngine;
using System.Collections;

public class DynamicWater : MonoBehaviour {
	
	//State storage
	private float[] 		xPositions;
	private float[] 		yPositions;
	private float[] 		velocities;
	private float[] 		accelerations;
	private GameObject[] 	colliders;
	private LineRenderer 	surface;
	
	//Mesh properties
	private GameObject 		meshObject;
	private Mesh 			waterMesh;
	private MeshRenderer	renderer;
	private MeshFilter 		filter;
	private Collider 		waterCollider;

	//Waves
	/// <summary>
	/// Audio object that plays a splash noise at a random water collider.
	/// </summary>
	public GameObject 		splashAudioObject;
	public GameObject 		splashParticles;

	// Ambient waves
	/// <summary>
	/// Whether this water body will continually produce waves.
	/// </summary>
	public bool 			generateWaves;

	/// <summary>
	/// The direction in which this body of water will produce waves.
	/// </summary>
	public Direction 		waveDirection;

	/// <summary>
	/// Seconds between generating more ambient waves.
	/// </summary>
	public float 			waveFrequency;

	/// <summary>
	/// The intensity of the wave at the point of origin.
	/// </summary>
	public float 			waveIntensity;

	/// <summary>
	/// A random variance in each ambient wave's intensity.
	/// </summary>
	public float 			waveVariation;

	/// <summary>
	/// The rate in which each successive point of a wave will lose intensity.
	/// </summary>
	public float			waveDamping;
	
	//Mesh settings
	/// <summary>
	/// The absolute left X value of this body of water.
	/// </summary>
	public float 			left;

	/// <summary>
	/// The absolute bottom Y value of this body of water.
	/// </summary>
	public float 			bottom;

	/// <summary>
	/// The thickness of this body of water.
	/// </summary>
	public float 			baseHeight;

	/// <summary>
	/// The width of this body of water.
	/// </summary>
	public float 			width;

	/// <summary>
	/// The "tightness" of this body's springyness.
	/// </summary>
	public float 			spring;

	/// <summary>
	/// How far the movement of the body of water is controlled before
	/// returning to a natural state.
	/// </summary>
	public float			damping;

	/// <summary>
	/// If there are multiple points on the surface line, how far the force 
	/// should spread out from one point to another.
	/// </summary>
	public float 			spread;

	/// <summary>
	/// The Z value of this body of water.
	/// </summary>
	public float 			z;

	/// <summary>
	/// How physical the water will act in relation to external forces.
	/// </summary>
	public int 				waterResolution;

	/// <summary>
	/// The material of the water.
	/// </summary>
	public Material 		mat;

	/// <summary>
	/// The amount of time it takes to update the ripple mesh.
	/// </summary>
	public float 			repeatRate;

	
	//References
	private int 			nodeCount;
	private int				edgeCount;
	private float			absoluteBottom;
	private GameObject 		splashObject;


	/// <summary>
	/// Upon starting, determine this body's left position. Additionally fix the
	/// body's bottom based on its global position.
	/// </summary>
	void Start()
	{
		// The left and bottom fields are offsets from the object position and are applied only
		// once, at start.
		float _left = this.transform.position.x + left;
		absoluteBottom = this.transform.position.y + bottom;
		SpawnWater(_left, width, absoluteBottom + baseHeight, absoluteBottom);

		/// Every "repeatRate" seconds, update the water's shape.
		InvokeRepeating("UpdateWater", 0f, repeatRate);

		/// If the water should produce waves, inialize the timer for when to 
		/// spawn new waves.
		if(generateWaves)
		{
			// A waveFrequency of zero or less makes InvokeRepeating fire only once.
			InvokeRepeating("MakeWaves", 0f, waveFrequency);
		}

		//Seed the particle pool
		ObjectPool<Transform>.instance.Allocate(splashParticles.transform, 500);
	}

	/// <summary>
	/// Every frame, recalculate the bounds of this water mesh to ensure it is
	/// always correctly placed (for culling purposes).
	/// </summary>
	void LateUpdate()
	{
		// The vertices move each update, so stale bounds could cull the mesh.
		waterMesh.RecalculateBounds();
	}

	
	/// <summary>
	/// Determine in which direction this body of water should spawn waves.
	/// </summary>
	private void MakeWaves()
	{
		switch(waveDirection)
		{
		//Only spawn waves to the left
		case Direction.Left:
			MakeWave(Direction.Left);
			break;
		//Only spawn waves to the right
		case Direction.Right:
			MakeWave(Direction.Right);
			break;
		//Spawn the wave either to the left or to the right.
		case Direction.Random:
			if(Random.Range(0,2) == 1)
			{
				MakeWave(Direction.Left);
			}
			else
			{
				MakeWave(Direction.Right);
			}
			break;
		}
	}

	/// <summary>
	/// At a random location, determine the wave velocities on the water surface.
	/// </summary>
	/// <param name="dir">Direction to spawn from.</param>
	private void MakeWave(Direction dir)
	{
		/// The intensity of the wave is variable to simulate natural water motion.
		float impactSpeed = Random.Range(waveIntensity - waveVariation, waveIntensity + waveVariation);
		int impactPoint = Random.Range(0, velocities.Length);

		//Spawn offscreen, so if waves at regular intervals, player won't notice.
		if(dir == Direction.Left)
		{
			//Spawn a wave to the left
			for(int i = impactPoint; i >= 0; i--)
			{
				velocities[i] += impactSpeed;
				// Each node away from the origin gets the previous push times waveDamping; for
				// example, 1, 0.9, 0.81 for a damping of 0.9.
				impactSpeed *= waveDamping;
			}
		}
		else
		{
			//Spawn a wave to the right
			for(int i = impactPoint; i < velocities.Length; i++)
			{
				velocities[i] += impactSpeed;
				impactSpeed *= waveDamping;
			}
		}
	}

	/// <summary>
	/// Initialize"n" number of nodes, referenced by data storage lists. 
	/// Additionally setup the water mesh and create the surface.
	/// </summary>
	void SpawnWater(float _left, float _width, float _top, float _bottom)
	{
		// Rounding the width and multiplying by resolution gives the segment count; for example,
		// width 10 at resolution 5 gives 50 edges and 51 nodes. A width that rounds to 0 makes
		// edgeCount 0.
		edgeCount = Mathf.RoundToInt (_width) * waterResolution;
		nodeCount = edgeCount + 1;
		
		/// Create the line node referenced surface.
		surface = gameObject.AddComponent<LineRenderer>();
		surface.material = mat;
		surface.material.renderQueue = 1000;
		surface.SetVertexCount(nodeCount);
		surface.SetWidth(0.07f,0.07f);

		xPositions = new float[nodeCount];
		yPositions = new float[nodeCount];
		velocities = new float[nodeCount];
		accelerations = new float[nodeCount];
		colliders = new GameObject[edgeCount];
		
		meshObject = new GameObject("WaterMesh");
		meshObject.transform.parent = transform;
		
		/// Fill the lists with default values
		for(int i = 0; i < nodeCount; i++)
		{
			yPositions[i] = _top;
			// The nodes are evenly spaced, so node 0 sits at _left and the last node sits at _left
			// + _width.
			xPositions[i] = _left + (_width*i)/edgeCount;
			accelerations[i] = 0;
			velocities[i] = 0;
			surface.SetPosition(i, new Vector3(xPositions[i], yPositions[i], z));
		}
		
		///Building the mesh

		waterMesh = new Mesh();
		renderer = meshObject.AddComponent<MeshRenderer>();
		filter = meshObject.AddComponent<MeshFilter>();
		renderer.material = mat;

		//Create an allocation for all vertices among all nodes (two per node).
		Vector3[] vertices = new Vector3[nodeCount*2];
		/// True if the vertices will be stationary (the bottom ends of each node
		/// will not move)
		bool 	standingVertice = true;
		int[] 	triangleOrder = new int[vertices.Length];
		int 	totalVertices = 0;

		/// Add the vertices for each node. Keep the bottom ends stationary.
		for(int i = 0; i < nodeCount; i++)
		{
			if(standingVertice)
			{
				vertices[i] = new Vector3(xPositions[i], yPositions[i], z);
				// Only even i writes a pair here, at slots i and i+1, so vertices are indexed by i
				// rather than 2i.
				vertices[i+1] = new Vector3(xPositions[i], _bottom, z);

				//Set the order in which the triangles are created. (0)-(1)-(2)
				/// First two vertices are on the same line
				triangleOrder[i] = totalVertices;
				totalVertices++;
				triangleOrder[i+1] = totalVertices;
				totalVertices++;

				/// Last two vertices are same line following the previous line.
				standingVertice = false;
			}
			else
			{
				standingVertice = true;
			}
		}
		
		Vector2[] uvs = new Vector2[vertices.Length];
		// Ten vertices make one UV cycle (a shorter body still gets one); for example, 51 nodes give
		// 102 vertices, 10 cycles and hPerCycle 10.
		int totalUvVertices = Mathf.Max(1, (vertices.Length-2)/10);
		float hPerCycle = (vertices.Length-2)/totalUvVertices;
		int j = 0;
		float division = 1f/hPerCycle;
		standingVertice = true;
		bool firstCycle = true;
		float cycleTotal = hPerCycle/2;
		// With hPerCycle 10 this gives cycleTotal 5, addAmount 2.5 and sideDivision 2.
		float addAmount = hPerCycle/(cycleTotal-1);
		float sideDivision = hPerCycle/cycleTotal;
		
		for(int i = 0; i < totalUvVertices; i++)
		{
			float currentX;
			if(firstCycle){
				currentX = 0;
			}
			else if(standingVertice)
			{
				currentX = 0 + sideDivision;
			}
			else
			{
				currentX = hPerCycle-sideDivision;
			}
			
			
			for(int k = j; k <  hPerCycle+j; k+=2)
			{
				float yVal = 1;
				float horiVal = currentX * division;
				
				if(firstCycle)
				{
					currentX += addAmount;
				}
				else if(standingVertice)
				{
					currentX += sideDivision;
				}
				else
				{
					currentX -= sideDivision;
				}
				
				// Even slots take the top row with v = 1, and the odd slots in the next loop take
				// the bottom row with v = 0.
				uvs[k] = new Vector2(horiVal,yVal);
			}
			
			if(firstCycle)
			{
				currentX = 0;
			}
			else if(standingVertice)
			{
				currentX = 0 + sideDivision;
			}
			else
			{
				currentX = hPerCycle-sideDivision;
			}
			
			for(int k = j+1; k <  hPerCycle+j; k+=2)
			{
				float yVal = 0;
				float horiVal = currentX * division;
				
				if(firstCycle)
				{
					currentX += addAmount;
				}
				else if(standingVertice)
				{
					currentX += sideDivision;
				}
				else
				{
					currentX -= sideDivision;
				}
				
				uvs[k] = new Vector2(horiVal,yVal);
			}
			
			// This advances to the next block of hPerCycle vertices, and alternating
			// standingVertice makes the U coordinate run back and forth.
			j += Mathf.RoundToInt(hPerCycle);
			
			if(standingVertice)
			{
				standingVertice = false;
			}
			else
			{
				standingVertice = true;
			}
			firstCycle = false;
		}
		
		// The final pair is pinned to the right edge of the texture.
		uvs[uvs.Length-1] = new Vector2(1,0);
		uvs[uvs.Length-2] = new Vector2(1,1);
		
		//Triangles
		int[] tris = new int[edgeCount*2*3];
		int triangleIterator = 0;
		for(int i = 0; i < vertices.Length-2; i+=2)
		{
			// Each quad uses top i, top i+2, bottom i+3 and bottom i+1, wound in a consistent
			// order.
			tris[triangleIterator] = triangleOrder[i];
			triangleIterator++;
			tris[triangleIterator] = triangleOrder[i+2];
			triangleIterator++;
			tris[triangleIterator] = triangleOrder[i+3];
			triangleIterator++;
			tris[triangleIterator] = triangleOrder[i+3];
			triangleIterator++;
			tris[triangleIterator] = triangleOrder[i+1];
			triangleIterator++;
			tris[triangleIterator] = triangleOrder[i];
			triangleIterator++;
		}
		
		//Build Mesh
		waterMesh.vertices = vertices;
		waterMesh.uv = uvs;
		waterMesh.triangles = tris;
		filter.mesh = waterMesh;
		waterMesh.RecalculateNormals();
		
		///Create the Colliders
		/// Create one collider for every node, it will be the distance between
		/// two nodes and 1.0 u tall.
		for(int i=0; i < colliders.Length; i++)
		{
			colliders[i] = new GameObject();
			colliders[i].name = "WaterTrigger";
			colliders[i].transform.parent = transform;

			Collider2D col = colliders[i].AddComponent<BoxCollider2D>();
			col.isTrigger = true;
			// Each trigger is centred on its edge, has the edge's width and sits 0.5 below the
			// surface, which fills the top unit of water.
			colliders[i].transform.position = new Vector3(_left + _width * (i+0.5f)/edgeCount, _top - 0.5f, 0);
			colliders[i].transform.localScale = new Vector3(_width/edgeCount, 1, 1);
			
			colliders[i].AddComponent<WaterDetector>();
			colliders[i].layer = LayerMask.NameToLayer("Water");

			///If the player enters this collider, play a random splash sound.
			GameObject impactSound = (GameObject)Instantiate(
				splashAudioObject,
				colliders[i].transform.position,
				Quaternion.identity);
			impactSound.transform.parent = colliders[i].transform;
		}
	}
	
	/// <summary>
	/// Update any nodes that are out of position or that have been hit by a
	/// force.
	/// </summary>
	void UpdateWater()
	{
		//Update positions
		for(int i = 0; i < xPositions.Length;i++)
		{
			// This is a damped spring pulling the node back to the rest height absoluteBottom +
			// baseHeight.
			float displaceAmt = spring * (yPositions[i] - (absoluteBottom + baseHeight)) + velocities[i] * damping;
			accelerations[i] = -displaceAmt;
			yPositions[i] += velocities[i];
			velocities[i] += accelerations[i];
			surface.SetPosition(i ,new Vector3(xPositions[i],yPositions[i],z));
		}
		
		//Height spread calculations
		/// Do 8 times to spread out force across all nodes.
		float[] leftDeltas = new float[xPositions.Length];
		float[] rightDeltas = new float[xPositions.Length];
		// Eight passes carry a disturbance up to 8 nodes per update. Each pass applies its deltas
		// to the heights, so the next pass spreads from the new heights.
		for(int j = 0; j < 8;j++){
			for(int i = 0; i < xPositions.Length;i++)
			{
				if(i > 0)
				{
					leftDeltas[i] = spread * (yPositions[i]-yPositions[i-1]);
					velocities[i-1] += leftDeltas[i];
				}
				if(i < xPositions.Length - 1)
				{
					rightDeltas[i] = spread * (yPositions[i]-yPositions[i+1]);
					velocities[i+1] += rightDeltas[i];
				}
			}
		
			/// Update the mesh with new positions
			for(int i = 0; i < xPositions.Length; i++)
			{
				if(i > 0)
				{
					yPositions[i-1] += leftDeltas[i];
				}
				if(i < xPositions.Length - 1)
				{
					yPositions[i+1] += rightDeltas[i];
				}
			}
		}

		UpdateMesh();
	}
	
    /// <summary>
    /// Update the bottom ends of the water mesh, also recalculate normals.
    /// </summary>
	void UpdateMesh()
	{
		// This rebuilds the array with the same layout as SpawnWater, keeping the bottom vertices
		// at absoluteBottom.
		Vector3[] vertices = new Vector3[nodeCount*2];
		bool standingVertice = true;
		
		for(int i = 0; i < nodeCount; i++)
		{
			if(standingVertice)
			{
				vertices[i] = new Vector3(xPositions[i],yPositions[i],z);
				vertices[i+1] = new Vector3(xPositions[i],absoluteBottom,z);
				standingVertice = false;
			}
			else
			{
				standingVertice = true;
			}
		}
		
		
		waterMesh.vertices = vertices;
		waterMesh.RecalculateNormals();
	}
	
	/// <summary>
	/// Interactions with an outside force. Called from the WaterDetector script.
	/// </summary>
	/// <param name="xPos">X position of the collision.</param>
	/// <param name="velocity">Velocity of the force to apply. (Relative to wave)
	/// </param>
	/// <param name="mass">Mass of the object.</param>
	/// <param name="trueVelocity">The actual velocity of the force, relative to 
	/// the world.</param>
	public void Splash(float xPos, float velocity, float mass, Vector2 trueVelocity) 
	{
		// Hits outside the span of the water are ignored.
		if(xPos >= xPositions[0] && xPos <= xPositions[xPositions.Length-1])
		{
			xPos -= xPositions[0];
			// This maps x onto the nearest node index; for example, a hit halfway across 51 nodes
			// gives index 25.
			int index = Mathf.RoundToInt((xPositions.Length-1) * (xPos/(xPositions[xPositions.Length-1]-xPositions[0])));
			// The node velocity is replaced, not added to.
			velocities[index] = velocity;
			float life = (0.93f + Mathf.Abs(velocity)*0.07f);

			splashObject = ObjectPool<Transform>.instance.Get(splashParticles.transform).gameObject;
			ParticleSystem particleObject = splashObject.GetComponent<ParticleSystem>();
			
			/// Tweak water splash effects.
			particleObject.startSpeed = 8f + 2f * Mathf.Pow(Mathf.Abs(velocity), 0.5f);
			// This assignment overrides the previous one, so the base speed is 9.
			particleObject.startSpeed = 9f + 2f * Mathf.Pow(Mathf.Abs(velocity), 0.5f);
			particleObject.startLifetime = life;
			particleObject.startSize = Mathf.Sin(mass * Mathf.PI * 0.5f) * Mathf.Abs(trueVelocity.y/20f);
			
			///Display the splash particles at the corresponding point in the water.
			Vector3 position = new Vector3(xPositions[index], yPositions[index]-0.35f, -5);
			splashObject.transform.position = position;
			splashObject.transform.rotation = Quaternion.identity;

			StartCoroutine(RemoveSplash(splashObject.transform, life+0.3f));
		}
	}

	/// <summary>
	/// Return a splash instance to the pool after its life.
	/// </summary>
	IEnumerator RemoveSplash(Transform splash, float delay)
	{
		yield return new WaitForSeconds(delay);
		ObjectPool<Transform>.instance.Add(splash);
	}


	/// <summary>
	/// DEBUG
	/// </summary>
	void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		
		float _left = this.transform.position.x + left;
		float _bottom = this.transform.position.y + bottom;
		Vector3 leftBottom = new Vector3(_left, _bottom, z);
		Vector3 leftTop = new Vector3(_left, _bottom+baseHeight, z);
		Vector3 rightBottom = new Vector3(_left+width, _bottom, z);
		Vector3 rightTop = new Vector3(_left+width, _bottom+baseHeight, z);
	
		Gizmos.DrawLine(leftBottom, rightBottom);
		Gizmos.DrawLine(leftTop, rightTop);
		Gizmos.DrawLine(leftBottom, leftTop);
		Gizmos.DrawLine(rightBottom, rightTop);
	}
}
