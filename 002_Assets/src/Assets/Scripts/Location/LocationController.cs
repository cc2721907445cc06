/*
 * Turns tree, stone, bush and animal spawn markers placed in the scene into data records, destroys
 * the marker objects, and splits the location into a grid of groups, each two by two chunks, that
 * receive those record lists. On each physics step it checks the player's position against a
 * rectangle around the player's current chunk. When the player leaves that rectangle, or
 * NeedUpdate was called, Refresh finds the group and chunk under the player. It then sets most
 * groups to far, and those around the player to near or current. RemoveTree flags a tree record in
 * the shared list before destroying its object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Xml.Serialization;
using Survival;



public class LocationController : MonoBehaviour {

	/// <summary>
	/// Assigned at the end of Awake, so it stays null until the grid and all record lists are
	/// built.
	/// </summary>
	public static LocationController Instance;
	//счет чанков по горизонтали и вертикали
	public int xCount;
	public int zCount;
	/// <summary>
	/// Half of xCount and zCount by integer division, since each group spans two chunks per axis;
	/// an odd count leaves its last chunk row without a group, e.g. xCount 5 gives 2 groups.
	/// </summary>
	private int xGroupCount;
	private int zGroupCount;
	//размер чанка
	public float chunkSize;
	//массив групп чанков
	private LocationChunkGroup[,] chunkGroups;
	//лимиты перемещения игрока, при выходе за которые, обновляется LocationController
	private Vector2 playerLimitsMin;
	private 	Vector2 playerLimitsMax;
	//нужно ли обновить местность
	private bool needUpdate;
	
	[Header("trees")]
	public GameObject treePrefab;
	public GameObject treeFarPrefab;
	public Transform treesParent;
	/// <summary>
	/// Tree records are a class type, since RemoveTree sets their fields inside a foreach. This
	/// same list is handed to every chunk group, so a removed flag set here is visible through the
	/// groups' references.
	/// </summary>
	public List<TreePRMS> trees; //состояния объектов

	[Header("stones")]
	public GameObject stonePrefab;
	public Transform stonesParent;

	[Header("bushes")]
	public GameObject bushPrefab;
	public Transform bushesParent;

	public Animals animalsScript;
	public AnimalController animalController;
	public List<AnimalPRMS> animals;

	void Awake(){
		trees = new List<TreePRMS>();
		Transform[] allTransforms = new Transform[treesParent.childCount];
		for(int i=0;i<allTransforms.Length;i++){
			allTransforms[i] = treesParent.GetChild(i);
		}
		for(int i=0;i<allTransforms.Length;i++){
			TreePRMS t = new TreePRMS();
			// The marker name must hold an integer from its sixth character on, e.g. characters
			// from index 5 reading 17 give id 17; any other name throws FormatException and stops
			// Awake.
			t.id = int.Parse(allTransforms[i].name.Substring(5));
			t.removed = false;
			t.position = allTransforms[i].position;
			t.rotation = allTransforms[i].rotation;
			t.locToWorldMatrix = allTransforms[i].localToWorldMatrix;
			trees.Add(t);
			//треесы во внутренней памяти локации инициализируются, их можно удалять
			Destroy(allTransforms[i].gameObject);
		}
		List<StonesPRMS> stones = new List<StonesPRMS>();
		Transform[] allStonesTransforms = new Transform[stonesParent.childCount];
		for(int i=0;i<allStonesTransforms.Length;i++){
			allStonesTransforms[i] = stonesParent.GetChild(i);
		}
		for(int i=0;i<allStonesTransforms.Length;i++){
			StonesPRMS t = new StonesPRMS();
			// Stones and bushes take their child index as id instead of a parsed name, so
			// reordering the children changes their ids.
			t.id = i;
			t.position = allStonesTransforms[i].position;
			t.rotation = allStonesTransforms[i].rotation;
			stones.Add(t);
			Destroy(allStonesTransforms[i].gameObject);
		}


		//растения
		List<BushesPRMS> bushes = new List<BushesPRMS>();
		Transform[] allBushesTransforms = new Transform[bushesParent.childCount];
		for(int i=0;i<allBushesTransforms.Length;i++){
			allBushesTransforms[i] = bushesParent.GetChild(i);
		}
		for(int i=0;i<allBushesTransforms.Length;i++){
			BushesPRMS t = new BushesPRMS();
			t.id = i;
			t.position = allBushesTransforms[i].position;
			t.rotation = allBushesTransforms[i].rotation;
			bushes.Add(t);
			Destroy(allBushesTransforms[i].gameObject);
		}


		animals = new List<AnimalPRMS>();
		// Animal spawn points are read from eight species groups in turn. Each point name must
		// hold an integer from its eighth character on, and each record takes the type of its
		// species group.
		Transform[] allAnimalsTransforms = new Transform[animalsScript.goats.parentOfPoints.childCount];
		for(int i=0;i<allAnimalsTransforms.Length;i++){
			allAnimalsTransforms[i] = animalsScript.goats.parentOfPoints.GetChild(i);
		}
		for(int i=0;i<allAnimalsTransforms.Length;i++){
			AnimalPRMS t = new AnimalPRMS();
			t.id = int.Parse(allAnimalsTransforms[i].name.Substring(7));
			t.type = animalsScript.goats.type;
			t.position = allAnimalsTransforms[i].position;
			animals.Add(t);
			Destroy(allAnimalsTransforms[i].gameObject);
		}
		allAnimalsTransforms = new Transform[animalsScript.sheep.parentOfPoints.childCount];
		for(int i=0;i<allAnimalsTransforms.Length;i++){
			allAnimalsTransforms[i] = animalsScript.sheep.parentOfPoints.GetChild(i);
		}
		for(int i=0;i<allAnimalsTransforms.Length;i++){
			AnimalPRMS t = new AnimalPRMS();
			t.id = int.Parse(allAnimalsTransforms[i].name.Substring(7));
			t.type = animalsScript.sheep.type;
			t.position = allAnimalsTransforms[i].position;
			animals.Add(t);
			Destroy(allAnimalsTransforms[i].gameObject);
		}
		allAnimalsTransforms = new Transform[animalsScript.boars.parentOfPoints.childCount];
		for(int i=0;i<allAnimalsTransforms.Length;i++){
			allAnimalsTransforms[i] = animalsScript.boars.parentOfPoints.GetChild(i);
		}
		for(int i=0;i<allAnimalsTransforms.Length;i++){
			AnimalPRMS t = new AnimalPRMS();
			t.id = int.Parse(allAnimalsTransforms[i].name.Substring(7));
			t.type = animalsScript.boars.type;
			t.position = allAnimalsTransforms[i].position;
			animals.Add(t);
			Destroy(allAnimalsTransforms[i].gameObject);
		}
		allAnimalsTransforms = new Transform[animalsScript.bears.parentOfPoints.childCount];
		for(int i=0;i<allAnimalsTransforms.Length;i++){
			allAnimalsTransforms[i] = animalsScript.bears.parentOfPoints.GetChild(i);
		}
		for(int i=0;i<allAnimalsTransforms.Length;i++){
			AnimalPRMS t = new AnimalPRMS();
			t.id = int.Parse(allAnimalsTransforms[i].name.Substring(7));
			t.type = animalsScript.bears.type;
			t.position = allAnimalsTransforms[i].position;
			animals.Add(t);
			Destroy(allAnimalsTransforms[i].gameObject);
		}
		allAnimalsTransforms = new Transform[animalsScript.wolfs.parentOfPoints.childCount];
		for(int i=0;i<allAnimalsTransforms.Length;i++){
			allAnimalsTransforms[i] = animalsScript.wolfs.parentOfPoints.GetChild(i);
		}
		for(int i=0;i<allAnimalsTransforms.Length;i++){
			AnimalPRMS t = new AnimalPRMS();
			t.id = int.Parse(allAnimalsTransforms[i].name.Substring(7));
			t.type = animalsScript.wolfs.type;
			t.position = allAnimalsTransforms[i].position;
			animals.Add(t);
			Destroy(allAnimalsTransforms[i].gameObject);
		}
		allAnimalsTransforms = new Transform[animalsScript.deinonychuses.parentOfPoints.childCount];
		for(int i=0;i<allAnimalsTransforms.Length;i++){
			allAnimalsTransforms[i] = animalsScript.deinonychuses.parentOfPoints.GetChild(i);
		}
		for(int i=0;i<allAnimalsTransforms.Length;i++){
			AnimalPRMS t = new AnimalPRMS();
			t.id = int.Parse(allAnimalsTransforms[i].name.Substring(7));
			t.type = animalsScript.deinonychuses.type;
			t.position = allAnimalsTransforms[i].position;
			animals.Add(t);
			Destroy(allAnimalsTransforms[i].gameObject);
		}
		allAnimalsTransforms = new Transform[animalsScript.trexes.parentOfPoints.childCount];
		for(int i=0;i<allAnimalsTransforms.Length;i++){
			allAnimalsTransforms[i] = animalsScript.trexes.parentOfPoints.GetChild(i);
		}
		for(int i=0;i<allAnimalsTransforms.Length;i++){
			AnimalPRMS t = new AnimalPRMS();
			t.id = int.Parse(allAnimalsTransforms[i].name.Substring(7));
			t.type = animalsScript.trexes.type;
			t.position = allAnimalsTransforms[i].position;
			animals.Add(t);
			Destroy(allAnimalsTransforms[i].gameObject);
		}
		allAnimalsTransforms = new Transform[animalsScript.triceratopses.parentOfPoints.childCount];
		for(int i=0;i<allAnimalsTransforms.Length;i++){
			allAnimalsTransforms[i] = animalsScript.triceratopses.parentOfPoints.GetChild(i);
		}
		for(int i=0;i<allAnimalsTransforms.Length;i++){
			AnimalPRMS t = new AnimalPRMS();
			t.id = int.Parse(allAnimalsTransforms[i].name.Substring(7));
			t.type = animalsScript.triceratopses.type;
			t.position = allAnimalsTransforms[i].position;
			animals.Add(t);
			Destroy(allAnimalsTransforms[i].gameObject);
		}



		xGroupCount = xCount/2;
		zGroupCount = zCount/2;
		chunkGroups = new LocationChunkGroup[xGroupCount,zGroupCount];

		for(int i=0;i<xGroupCount;i++){
			for(int j=0;j<zGroupCount;j++){
				// pos1 and pos2 are the lower and upper x-z corners of a square of side
				// 2*chunkSize, measured from this object's position; e.g. object at x=z=0,
				// chunkSize 50, group (1,0) spans (100,0) to (200,100).
				Vector2 pos1 = new Vector2(transform.position.x,transform.position.z) 
					+ 2*i*chunkSize*new Vector2(1f,0f) 
					+ 2*j*chunkSize*new Vector2(0f,1f);
				Vector2 pos2 = new Vector2(transform.position.x,transform.position.z) 
					+ 2*(i+1)*chunkSize*new Vector2(1f,0f) 
					+ 2*(j+1)*chunkSize*new Vector2(0f,1f);
				// Every group receives the same full lists, not lists filtered to its area.
				chunkGroups[i,j] = new LocationChunkGroup(pos1, pos2, i, j, this, trees, stones, bushes, animals);
			}
		}

		// This rectangle lies far off the map, so a player at any ordinary position exceeds its
		// max and the first physics step after the player exists runs Refresh.
		playerLimitsMin = new Vector2(-90000,-90000);
		playerLimitsMax = new Vector2(-80000,-80000);

		Instance = this;
	}
	// Use this for initialization
	void Start () {
		
	}
	
	void FixedUpdate () {

		if(PlayerController.Instance!=null){
			//если игрок пересек границы перемещений и нужно обновление, либо подошел по границы расчета местности
			Vector3 pos = PlayerController.Instance.transform.position;
			if(needUpdate || pos.x<playerLimitsMin.x || pos.z<playerLimitsMin.y || pos.x>playerLimitsMax.x || pos.z>playerLimitsMax.y){
				//игрок зашел за границы. нужно обновить лоакацию
				Refresh(PlayerController.Instance.transform.position);
				// The flag is cleared only after Refresh, so a NeedUpdate call causes one refresh
				// on the next physics step in which the player exists.
				needUpdate = false;
			}
		}
	}

	//обновление локации (например, при выходе игрока за лимиты возможного перемещения, или при включении локации). пока так в два этапа
	public void Refresh(Vector3 newPos){
		//исходя из позиции игрока (смещениея относительно центра локации в координатах x и z) определить границы чанков с дальним рассчетом и чанков с ближним рассчетом
		float xIndexFloat = (newPos.x - transform.position.x)/(chunkSize*2);
		float zIndexFloat = (newPos.z - transform.position.z)/(chunkSize*2);
		// Positions outside the location clamp to the edge group; e.g. chunkSize 50, location at x
		// 0, player x 230 gives 2.3 and index 2, while player x -40 gives -1, clamped to 0.
		int xIndex = Mathf.Clamp(Mathf.FloorToInt(xIndexFloat), 0, xGroupCount-1);
		int zIndex = Mathf.Clamp(Mathf.FloorToInt(zIndexFloat), 0, zGroupCount-1);
		// The sub-index picks which half of the group, and so which of its two by two chunks,
		// holds the player; the group center's y holds the z coordinate, and a player exactly on
		// the center counts as the lower chunk.
		int xSubIndex = newPos.x>chunkGroups[xIndex,zIndex].center.x ? 1 : 0;
		int zSubIndex = newPos.z>chunkGroups[xIndex,zIndex].center.y ? 1 : 0;

		//определяем лимиты перемещения, при которых следует перегенерировать локацию (игрок переходит в нову группу чанков)
		playerLimitsMin = chunkGroups[xIndex,zIndex].chunks[xSubIndex,zSubIndex].minPosition-new Vector2(10f,10f);
		playerLimitsMax = chunkGroups[xIndex,zIndex].chunks[xSubIndex,zSubIndex].maxPosition+new Vector2(10f,10f);

		//определяем что происходит вокруг игрока (индексы : какие чанки дальние, какие ближние, какие центральные)
		LocationChunksMask mask = new LocationChunksMask(xIndex, zIndex, xSubIndex, zSubIndex);

		//вывести чанки из состояния : дальний ландшафт (изменить их состояние на "далекие"
		for(int i=0;i<xGroupCount;i++){
			for(int j=0;j<zGroupCount;j++){
				// Groups whose x index equals either mask bound and whose z index equals either
				// mask bound are skipped, at most four of them; every other group is switched to
				// far.
				bool isNear = ((i==mask.minGroupIndex[0] 
					|| i==mask.maxGroupIndex[0])
					&& 
					(j==mask.minGroupIndex[1] 
						|| j==mask.maxGroupIndex[1]));
				if(!isNear){
					//делаем дистантный ландшафт для +2 чанков и самой далекой группы
					chunkGroups[i,j].SetFar();
				}
			}
		}

		//показать чанки из состояния : дальний ландшафт
		for(int i=0;i<3;i++){
			// Mask indexes can fall outside the grid near its edges, so each of the three near
			// groups is bounds-checked before SetNear receives its chunk selection.
			int[] groupIndexes = new int[2]{mask.nearGroups[i].groupIndexes[0], mask.nearGroups[i].groupIndexes[1]};
			if(groupIndexes[0]>-1 && 
				groupIndexes[0]<xGroupCount && 
				groupIndexes[1]>-1 && 
				groupIndexes[1]<zGroupCount){
				chunkGroups[mask.nearGroups[i].groupIndexes[0], mask.nearGroups[i].groupIndexes[1]].SetNear(mask.nearGroups[i].chunks);
			}
		}

		//центральная группа
		if(chunkGroups[mask.currentIndex[0],mask.currentIndex[1]].state!=LocationChunkGroup.LocationChunkGroupState.Current){
			chunkGroups[mask.currentIndex[0],mask.currentIndex[1]].SetCurrent();
		}
	}
	/// <summary>
	/// Forces a refresh on the next physics step even if the player is still inside the limits;
	/// FixedUpdate clears the flag.
	/// </summary>
	public void NeedUpdate(){
		needUpdate = true;
	}
	public void RemoveTree(GameObject treeGO){
		// Parses the id the same way as Awake, so the object's name must follow the marker naming.
		// The first record with that id is flagged removed, and the object is destroyed even when
		// no record matches.
		int id = int.Parse(treeGO.name.Substring(5));
		foreach(TreePRMS t in trees){
			if(id==t.id){
				t.removed=true;
				break;
			}
		}
		Destroy(treeGO);
	}
}
