/*
 * An editor-only level tool. While the editor is not playing, each Update fetches the scene's
 * Platform components and runs whichever one-shot tool flags are set. It then recomputes every
 * tagged level section's platform order, checkpoint and end marker. Each flag block sorts the
 * platforms by distance from this object, marks every platform to rebuild its child meshes and
 * out-of-screen point, and works on the tk2d sprites in each platform's block list. It then clears
 * its own flag, so it runs once. Several flags set at the same moment run in a fixed order within
 * one pass, and in play mode the object destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// With this attribute Update also runs outside play mode, which the whole tool depends on.
/// </summary>
[ExecuteInEditMode]
public class LevelSectionEdit : MonoBehaviour
{
    public int m_iTimes = 0;
    public int m_iTimesRenderObject = 0;
    public double m_fSaveInterval = 0.0f;
    /// <summary>
    /// Flipped on every editor pass, so its value alternates from one Update to the next.
    /// </summary>
    public bool m_bToggleUpdate = false;

    public double m_fSaveTime = 1.0f;
    /// <summary>
    /// Tagged level sections known to the tool; FindLevelSections appends new ones, and
    /// CollectPlatformsInEachLevelSection drops destroyed ones, one per pass.
    /// </summary>
    public List<GameObject> m_LevelSectionsInTheSceneList = new List<GameObject>();

    public bool m_bUpdating = false;

    /// <summary>
    /// Count of tagged sections seen on the last rescan; a change in this count triggers another
    /// merge into the section list.
    /// </summary>
    public int m_iPreviousCount = 0;
    /// <summary>
    /// One-shot commands: each bool flag from here down, once set, does its work on the next editor
    /// Update and is then set back to false.
    /// </summary>
    public bool m_bPopulateChildMeshesAndPlatformEndpoint = false;
    public bool m_bCalculateOutOfScreen = false;
    /// <summary>
    /// Scratch list rebuilt by every flag block, mapping a platform's distance from this object to
    /// its transform so platforms are visited nearest first.
    /// </summary>
    private SortedList<float, Transform> m_SortedList = new SortedList<float, Transform>();
    /// <summary>
    /// Cached platform search result, reused across passes by PopulatePlatformsList and read by
    /// every flag block and by both material methods.
    /// </summary>
    public Platform[] m_PlatformList;
    public bool m_bArrangeDepthofTiles = false;
    public bool m_bMakeWorldWoodland = false;
    public bool m_bMakeWorldPolaris = false;
    public bool m_bMakeWorldDowntown = false;
    public bool m_bCheckZForTopTiles = false;
    public bool m_bFixZForTopTiles = false;
    public bool m_bChangeSpriteCollection = false;
    public bool m_bPrintSpirteCollectionUsed = false;
    /// <summary>
    /// Resources path from which AddMaterials loads both the shared material and the prefab holding
    /// the sprite collection.
    /// </summary>
    public string m_PlatformSpriteMaterial;
    public string m_DecalsSpriteMaterial;
    /// <summary>
    /// AddMaterials reads the sprite id that RemoveMaterials stored in each tile's PlatformTile, so
    /// adding needs a prior removal on the same tiles.
    /// </summary>
    public bool m_RemoveMaterials = false;
    public bool m_AddMaterials = false;

    void Update()
    {
        // Only outside play mode; the else branch destroys this object, so the tool does not stay
        // alive in a running game.
        if(Application.isPlaying == false)
        {
            m_bUpdating = true;
            m_bToggleUpdate = !m_bToggleUpdate;

            // Must run before the flag blocks, since every one of them reads m_PlatformList.
            PopulatePlatformsList();

            if(m_bPopulateChildMeshesAndPlatformEndpoint)
            {
                // Clear Sortedlist;
                m_SortedList.Clear();
                // The sorted list is keyed by distance from this object; of two platforms at
                // exactly the same distance, the later one takes the key.
                m_SortedList = new SortedList<float, Transform>();

                // Keys are straight-line distances, so the order is by distance from this object,
                // not by x position.
                for(int iIndex = 0; iIndex < m_PlatformList.Length; iIndex++)
                {
                    float fDistance = Vector3.Distance(transform.position, m_PlatformList[iIndex].transform.position);
                    m_SortedList[fDistance] = m_PlatformList[iIndex].transform;

                    m_PlatformList[iIndex].m_bPopulateChildMeshes = true;
                    m_PlatformList[iIndex].m_bCalculateOutOfScreenPoint = true;
                }

                // Names follow ascending distance: platforms at distances 3, 10 and 7 become
                // Platform0, Platform2 and Platform1. A platform that lost its key to a tie keeps
                // its old name.
                for(int iIndex = 0; iIndex < m_SortedList.Values.Count; iIndex++)
                {
                    m_SortedList.Values[iIndex].name = "Platform" + iIndex;
                }

                // Cleared so the renaming runs only once per setting of the flag.
                m_bPopulateChildMeshesAndPlatformEndpoint = false;
            }

            // Pushes overlapping ground tiles back in z, so each one sits one unit behind the
            // ground tile before it in the same platform's block list.
            if (m_bArrangeDepthofTiles == true)
            {
                // Clear Sortedlist;
                m_SortedList.Clear();
                m_SortedList = new SortedList<float, Transform>();

                for (int iIndex = 0; iIndex < m_PlatformList.Length; iIndex++)
                {
                    float fDistance = Vector3.Distance(transform.position, m_PlatformList[iIndex].transform.position);
                    m_SortedList[fDistance] = m_PlatformList[iIndex].transform;

                    m_PlatformList[iIndex].m_bPopulateChildMeshes = true;
                    m_PlatformList[iIndex].m_bCalculateOutOfScreenPoint = true;
                }

                foreach (KeyValuePair<float, Transform> pair in m_SortedList)
                {
                    Transform t = pair.Value;

                    List<GameObject> PlatformBlocks = t.GetComponent<Platform>().m_BlockList;

                    // Reset per platform, so overlap is only checked between ground tiles of the
                    // same platform.
                    Transform PreviousTile = null;

                    foreach (GameObject Block in PlatformBlocks)
                    {
                        if (Block != null && Block.GetComponent<tk2dSprite>() != null)
                        {
                            tk2dSprite TileSprite = Block.GetComponent<tk2dSprite>();
                            tk2dSpriteDefinition TileSpriteFrame = TileSprite.CurrentSprite;

                            // ToLower makes the match case-insensitive; only sprites whose name
                            // contains groundtile take part.
                            if (TileSpriteFrame.name.ToLower().Contains("groundtile"))
                            {
                                // Every ground tile starts from z = 1, which is also where a tile
                                // that does not overlap its predecessor stays.
                                Block.transform.position = new Vector3(Block.transform.position.x, Block.transform.position.y, 1f);

                                if (PreviousTile != null)
                                {
                                    // Overlap means this tile's x lies left of the previous tile's
                                    // right bounds edge; a chain of three overlapping tiles ends
                                    // with z values 1, 2 and 3.
                                    if(Block.transform.position.x < PreviousTile.renderer.bounds.max.x)
                                    {
                                        Block.transform.position = new Vector3(Block.transform.position.x, Block.transform.position.y, PreviousTile.transform.position.z + 1f);
                                    }
                                }

                                // Only ground tiles become the previous tile, so other blocks
                                // between two ground tiles do not break the chain.
                                PreviousTile = Block.transform;
                            }
                        }

                    }
                }

                m_bArrangeDepthofTiles = false;
            }

            // Reports top tiles, picked by the six start, mid and end large or short name parts,
            // whose z is -0.5 or less.
            if(m_bCheckZForTopTiles == true)
            {
                // Clear Sortedlist;
                m_SortedList.Clear();
                m_SortedList = new SortedList<float, Transform>();

                for(int iIndex = 0; iIndex < m_PlatformList.Length; iIndex++)
                {
                    float fDistance = Vector3.Distance(transform.position, m_PlatformList[iIndex].transform.position);
                    m_SortedList[fDistance] = m_PlatformList[iIndex].transform;

                    m_PlatformList[iIndex].m_bPopulateChildMeshes = true;
                    m_PlatformList[iIndex].m_bCalculateOutOfScreenPoint = true;
                }

                // Stays false unless at least one tile fails, which decides whether the all-clear
                // message prints.
                bool bProblemTiles = false;

                foreach (KeyValuePair<float, Transform> pair in m_SortedList)
                {
                    Transform t = pair.Value;

                    List<GameObject> PlatformBlocks = t.GetComponent<Platform>().m_BlockList;

                    Transform PreviousTile = null;

                    foreach (GameObject Block in PlatformBlocks)
                    {
                        if (Block != null && Block.GetComponent<tk2dSprite>() != null)
                        {
                            tk2dSprite TileSprite = Block.GetComponent<tk2dSprite>();
                            tk2dSpriteDefinition TileSpriteFrame = TileSprite.CurrentSprite;

                            if (TileSpriteFrame.name.ToLower().Contains("startlarge") ||
                                TileSpriteFrame.name.ToLower().Contains("midlarge") ||
                                TileSpriteFrame.name.ToLower().Contains("endlarge") ||
                                 TileSpriteFrame.name.ToLower().Contains("startshort") ||
                                TileSpriteFrame.name.ToLower().Contains("midshort") ||
                                TileSpriteFrame.name.ToLower().Contains("endshort"))
                            {
                                if(Block.transform.position.z <= (-0.5f))
                                {
                                    bProblemTiles = true;
                                    // One line per failing tile, so a platform's name repeats once
                                    // for each of its failing tiles.
                                    print("Platform " + t.name);
                                }
                            }
                        }

                    }
                }

                if (bProblemTiles == false)
                {
                    print("No problem with Top tiles Z-position");
                }

                m_bCheckZForTopTiles = false;
            }

            // Same tile selection as the check above, but it moves the failing tiles instead of
            // reporting them.
            if (m_bFixZForTopTiles == true)
            {
                // Clear Sortedlist;
                m_SortedList.Clear();
                m_SortedList = new SortedList<float, Transform>();

                for (int iIndex = 0; iIndex < m_PlatformList.Length; iIndex++)
                {
                    float fDistance = Vector3.Distance(transform.position, m_PlatformList[iIndex].transform.position);
                    m_SortedList[fDistance] = m_PlatformList[iIndex].transform;

                    m_PlatformList[iIndex].m_bPopulateChildMeshes = true;
                    m_PlatformList[iIndex].m_bCalculateOutOfScreenPoint = true;
                }

                foreach (KeyValuePair<float, Transform> pair in m_SortedList)
                {
                    Transform t = pair.Value;

                    List<GameObject> PlatformBlocks = t.GetComponent<Platform>().m_BlockList;

                    Transform PreviousTile = null;

                    foreach (GameObject Block in PlatformBlocks)
                    {
                        if (Block != null && Block.GetComponent<tk2dSprite>() != null)
                        {
                            tk2dSprite TileSprite = Block.GetComponent<tk2dSprite>();
                            tk2dSpriteDefinition TileSpriteFrame = TileSprite.CurrentSprite;

                            if (TileSpriteFrame.name.ToLower().Contains("startlarge") ||
                                TileSpriteFrame.name.ToLower().Contains("midlarge") ||
                                TileSpriteFrame.name.ToLower().Contains("endlarge") ||
                                 TileSpriteFrame.name.ToLower().Contains("startshort") ||
                                TileSpriteFrame.name.ToLower().Contains("midshort") ||
                                TileSpriteFrame.name.ToLower().Contains("endshort"))
                            {
                                if (Block.transform.position.z <= (-0.5f))
                                {
                                	// Only z changes: a tile at -0.7 or exactly -0.5 ends at -0.4,
                                	// while one at -0.45 is left alone.
                                	Block.transform.position = new Vector3(Block.transform.position.x, Block.transform.position.y, -0.4f);
                                }
                            }
                        }

                    }
                }

                m_bFixZForTopTiles = false;
            }

            // Rebinds top and ground tiles to the sprite of the same name in one shared
            // collection.
            if (m_bChangeSpriteCollection == true)
            {
                // Clear Sortedlist;
                m_SortedList.Clear();
                m_SortedList = new SortedList<float, Transform>();

                for (int iIndex = 0; iIndex < m_PlatformList.Length; iIndex++)
                {
                    float fDistance = Vector3.Distance(transform.position, m_PlatformList[iIndex].transform.position);
                    m_SortedList[fDistance] = m_PlatformList[iIndex].transform;

                    m_PlatformList[iIndex].m_bPopulateChildMeshes = true;
                    m_PlatformList[iIndex].m_bCalculateOutOfScreenPoint = true;
                }

                // Taken from the first matching tile met in nearest-first order; every later
                // matching tile is moved onto this collection.
                tk2dSpriteCollectionData collection = null;

                foreach (KeyValuePair<float, Transform> pair in m_SortedList)
                {
                    Transform t = pair.Value;

                    List<GameObject> PlatformBlocks = t.GetComponent<Platform>().m_BlockList;

                    Transform PreviousTile = null;

                    foreach (GameObject Block in PlatformBlocks)
                    {
                        if (Block != null && Block.GetComponent<tk2dSprite>() != null)
                        {
                            tk2dSprite TileSprite = Block.GetComponent<tk2dSprite>();
                            tk2dSpriteDefinition TileSpriteFrame = TileSprite.CurrentSprite;

                            if (TileSpriteFrame.name.ToLower().Contains("startlarge") ||
                                TileSpriteFrame.name.ToLower().Contains("midlarge") ||
                                TileSpriteFrame.name.ToLower().Contains("endlarge") ||
                                 TileSpriteFrame.name.ToLower().Contains("startshort") ||
                                TileSpriteFrame.name.ToLower().Contains("midshort") ||
                                TileSpriteFrame.name.ToLower().Contains("endshort") ||
                                TileSpriteFrame.name.ToLower().Contains("ground"))
                            {
                                // Logs each tile's current collection before the swap.
                                print(TileSprite.Collection.name);

                                if (null == collection)
                                {
                                    collection = TileSprite.Collection;
                                }

                                // The position is captured before SetSprite and written back after
                                // it, so the tile ends where it started.
                                Vector3 pos = TileSprite.transform.position;

                                // Looks up by the current sprite's name, so the target collection
                                // must hold a sprite with that exact name.
                                int id = collection.GetSpriteIdByName(TileSpriteFrame.name);

                                TileSprite.SetSprite(collection, id);

                                TileSprite.transform.position = pos;
                            }
                        }

                    }
                }

                m_bChangeSpriteCollection = false;
            }

            // Logs the collection of every top, single or ground tile, visiting platforms nearest
            // first.
            if (m_bPrintSpirteCollectionUsed == true)
            {
                // Clear Sortedlist;
                m_SortedList.Clear();
                m_SortedList = new SortedList<float, Transform>();

                for (int iIndex = 0; iIndex < m_PlatformList.Length; iIndex++)
                {
                    float fDistance = Vector3.Distance(transform.position, m_PlatformList[iIndex].transform.position);
                    m_SortedList[fDistance] = m_PlatformList[iIndex].transform;

                    m_PlatformList[iIndex].m_bPopulateChildMeshes = true;
                    m_PlatformList[iIndex].m_bCalculateOutOfScreenPoint = true;
                }

                string result = string.Empty;

                foreach (KeyValuePair<float, Transform> pair in m_SortedList)
                {
                    Transform t = pair.Value;

                    List<GameObject> PlatformBlocks = t.GetComponent<Platform>().m_BlockList;

                    Transform PreviousTile = null;

                    foreach (GameObject Block in PlatformBlocks)
                    {
                        if (Block != null && Block.GetComponent<tk2dSprite>() != null)
                        {
                            tk2dSprite TileSprite = Block.GetComponent<tk2dSprite>();
                            tk2dSpriteDefinition TileSpriteFrame = TileSprite.CurrentSprite;

                            if (TileSpriteFrame.name.ToLower().Contains("startlarge") ||
                                TileSpriteFrame.name.ToLower().Contains("midlarge") ||
                                TileSpriteFrame.name.ToLower().Contains("endlarge") ||
                                 TileSpriteFrame.name.ToLower().Contains("startshort") ||
                                TileSpriteFrame.name.ToLower().Contains("midshort") ||
                                TileSpriteFrame.name.ToLower().Contains("endshort") ||
                                TileSpriteFrame.name.ToLower().Contains("singlelarge") ||
                                TileSpriteFrame.name.ToLower().Contains("singleshort") ||
                                TileSpriteFrame.name.ToLower().Contains("ground"))
                            {
                                // result holds only the latest name; the print below still runs
                                // once for every matching tile.
                                if (result != TileSprite.Collection.name)
                                {
                                    result = TileSprite.Collection.name;
                                }

                                print(result);
                            }
                        }

                    }
                }

                m_bPrintSpirteCollectionUsed = false;
            }

            // Retheme blocks: each rewrites every block's sprite name by swapping theme words and
            // rebinds the block within its own collection.
            if (m_bMakeWorldWoodland == true)
            {
                // Clear Sortedlist;
                m_SortedList.Clear();
                m_SortedList = new SortedList<float, Transform>();

                for (int iIndex = 0; iIndex < m_PlatformList.Length; iIndex++)
                {
                    float fDistance = Vector3.Distance(transform.position, m_PlatformList[iIndex].transform.position);
                    m_SortedList[fDistance] = m_PlatformList[iIndex].transform;

                    m_PlatformList[iIndex].m_bPopulateChildMeshes = true;
                    m_PlatformList[iIndex].m_bCalculateOutOfScreenPoint = true;
                }

                foreach (KeyValuePair<float, Transform> pair in m_SortedList)
                {
                    Transform t = pair.Value;

                    List<GameObject> PlatformBlocks = t.GetComponent<Platform>().m_BlockList;

                    Transform PreviousTile = null;

                    foreach (GameObject Block in PlatformBlocks)
                    {
                        // Every non-null block is processed here, not only the blocks matched by
                        // sprite name.
                        if (Block != null)
                        {
                            tk2dSprite TileSprite = Block.GetComponent<tk2dSprite>();
                            string TileName = TileSprite.CurrentSprite.name;

                            int idx = TileSprite.GetSpriteIdByName(TileName);

                            // String.Replace is case-sensitive: a sprite named UrbanMidLarge
                            // becomes JungleMidLarge, while a name holding neither word looks up
                            // its own sprite again.
                            string newTileName = TileName.Replace("Bluefall", "Jungle");
                            newTileName = newTileName.Replace("Urban", "Jungle");

                            int newidx = TileSprite.GetSpriteIdByName(newTileName);

                            // The collection stays the same, so the renamed sprite has to exist in
                            // it.
                            TileSprite.SetSprite(TileSprite.Collection, newidx);
                        }

                    }
                }

                m_bMakeWorldWoodland = false;
            }

            if (m_bMakeWorldPolaris == true)
            {
                // Clear Sortedlist;
                m_SortedList.Clear();
                m_SortedList = new SortedList<float, Transform>();

                for (int iIndex = 0; iIndex < m_PlatformList.Length; iIndex++)
                {
                    float fDistance = Vector3.Distance(transform.position, m_PlatformList[iIndex].transform.position);
                    m_SortedList[fDistance] = m_PlatformList[iIndex].transform;

                    m_PlatformList[iIndex].m_bPopulateChildMeshes = true;
                    m_PlatformList[iIndex].m_bCalculateOutOfScreenPoint = true;
                }

                foreach (KeyValuePair<float, Transform> pair in m_SortedList)
                {
                    Transform t = pair.Value;

                    List<GameObject> PlatformBlocks = t.GetComponent<Platform>().m_BlockList;

                    Transform PreviousTile = null;

                    foreach (GameObject Block in PlatformBlocks)
                    {
                        if (Block != null)
                        {
                            tk2dSprite TileSprite = Block.GetComponent<tk2dSprite>();
                            string TileName = TileSprite.CurrentSprite.name;

                            int idx = TileSprite.GetSpriteIdByName(TileName);

                            // Same swap with Bluefall as the target word, replacing Jungle and
                            // Urban.
                            string newTileName = TileName.Replace("Jungle", "Bluefall");
                            newTileName = newTileName.Replace("Urban", "Bluefall");

                            int newidx = TileSprite.GetSpriteIdByName(newTileName);

                            TileSprite.SetSprite(TileSprite.Collection, newidx);
                        }

                    }
                }

                m_bMakeWorldPolaris = false;
            }

            if (m_bMakeWorldDowntown == true)
            {
                // Clear Sortedlist;
                m_SortedList.Clear();
                m_SortedList = new SortedList<float, Transform>();

                for (int iIndex = 0; iIndex < m_PlatformList.Length; iIndex++)
                {
                    float fDistance = Vector3.Distance(transform.position, m_PlatformList[iIndex].transform.position);
                    m_SortedList[fDistance] = m_PlatformList[iIndex].transform;

                    m_PlatformList[iIndex].m_bPopulateChildMeshes = true;
                    m_PlatformList[iIndex].m_bCalculateOutOfScreenPoint = true;
                }

                foreach (KeyValuePair<float, Transform> pair in m_SortedList)
                {
                    Transform t = pair.Value;

                    List<GameObject> PlatformBlocks = t.GetComponent<Platform>().m_BlockList;

                    Transform PreviousTile = null;

                    foreach (GameObject Block in PlatformBlocks)
                    {
                        if (Block != null)
                        {
                            tk2dSprite TileSprite = Block.GetComponent<tk2dSprite>();
                            string TileName = TileSprite.CurrentSprite.name;

                            int idx = TileSprite.GetSpriteIdByName(TileName);

                            // Same swap with Urban as the target word, replacing Jungle and
                            // Bluefall.
                            string newTileName = TileName.Replace("Jungle", "Urban");
                            newTileName = newTileName.Replace("Bluefall", "Urban");

                            int newidx = TileSprite.GetSpriteIdByName(newTileName);

                            TileSprite.SetSprite(TileSprite.Collection, newidx);
                        }

                    }
                }

                m_bMakeWorldDowntown = false;
            }

            // Each flag is cleared before its call, so the command runs once; removal runs before
            // adding when both are set.
            if (m_RemoveMaterials)
            {
                m_RemoveMaterials = false;

                RemoveMaterials();
            }

            if (m_AddMaterials)
            {
                m_AddMaterials = false;

                AddMaterials();
            }

            // Runs on every editor pass whatever the flags, keeping the section data current.
            FindLevelSections();
        }
        else
        {
            Destroy(this.gameObject);
        }
    }

    private void PopulatePlatformsList()
    {
        // Caches the first find until a platform in it is deleted; platforms added later are not
        // picked up until then or until the array is emptied.
        if (m_PlatformList.Length > 0 && m_PlatformList.All(platform => platform != null))
        {
            return;
        }

        print("PopulatePlatformsList");
        // Unity's overloaded null test makes destroyed platforms count as null in the check above,
        // which forces this fresh search.
        m_PlatformList = GameObject.FindObjectsOfType(typeof(Platform)) as Platform[];
    }

    void AdjustMaterials()
    {
        if (m_PlatformList.Length <= 0)
            return;
    }

    /// <summary>
    /// Strips each block to a bare mesh: shadows off, material cleared, renderer disabled, and the
    /// tk2dSprite removed after its id is saved.
    /// </summary>
    void RemoveMaterials()
    {
        if (m_PlatformList.Length <= 0)
            return;

        for (int i = 0; i < m_PlatformList.Length; i++)
        {
            Platform platform = m_PlatformList[i];

            for (int j = 0; j < platform.m_BlockList.Count; j++)
            {
                if (platform.m_BlockList[j] == null)
                    continue;

                MeshRenderer render = platform.m_BlockList[j].GetComponent<MeshRenderer>();
                render.castShadows = false;
                render.receiveShadows = false;
                render.material = null;
                render.enabled = false;

                // Added when missing, so the sprite id has a place to survive the sprite's
                // destruction.
                if (platform.m_BlockList[j].GetComponent<PlatformTile>() == null)
                {
                    platform.m_BlockList[j].AddComponent<PlatformTile>();
                }

                tk2dSprite sprite = platform.m_BlockList[j].GetComponent<tk2dSprite>();

                // Read before the DestroyImmediate below; swapping these two lines would lose the
                // id.
                platform.m_BlockList[j].GetComponent<PlatformTile>().m_TileSprite = sprite.spriteId;

                // DestroyImmediate is used because Destroy cannot be called in edit mode.
                DestroyImmediate(sprite);
            }

            Debug.Log("Platform material removed");

        }
    }

    /// <summary>
    /// Reverses RemoveMaterials: re-enables each block's renderer with the loaded material and
    /// rebuilds its tk2dSprite from the saved id.
    /// </summary>
    void AddMaterials()
    {
        if (m_PlatformList.Length <= 0)
            return;

        // Both loads use the same path, once typed as Material and once as GameObject.
        Material sharedMaterial = (Material)Resources.Load(m_PlatformSpriteMaterial, typeof(Material));
        GameObject prefab = (GameObject)Resources.Load(m_PlatformSpriteMaterial, typeof(GameObject));

        for (int i = 0; i < m_PlatformList.Length; i++)
        {
            Platform platform = m_PlatformList[i];

            for (int j = 0; j < platform.m_BlockList.Count; j++)
            {
                if (platform.m_BlockList[j] == null)
                    continue;

                MeshRenderer render = platform.m_BlockList[j].GetComponent<MeshRenderer>();
                render.sharedMaterial = sharedMaterial;
                render.enabled = true;

                tk2dSprite sprite = platform.m_BlockList[j].GetComponent<tk2dSprite>();

                if (sprite == null)
                {
                    // Recreates a sprite that an earlier removal destroyed.
                    sprite = platform.m_BlockList[j].AddComponent<tk2dSprite>();
                }

                // The collection comes from the loaded prefab and the id from PlatformTile, which
                // must be present on every block.
                sprite.Collection = prefab.GetComponent<tk2dSpriteCollectionData>();
                sprite.spriteId = platform.m_BlockList[j].GetComponent<PlatformTile>().m_TileSprite;
            }
            Debug.Log("Platform material Added");
        }
    }

    /// <summary>
    /// Merges newly tagged sections into the list, then rebuilds each section's platform data.
    /// </summary>
    private void FindLevelSections()
    {
        GameObject[] taggedSections = GameObject.FindGameObjectsWithTag("LevelSection");

        // Rescans when no sections are tagged, when the tagged count changed, or when the list is
        // empty. For example, a previous count of 3 with 4 now tagged adds the new section and
        // stores 4. With none tagged, nothing is added and the count becomes 0.
        if (taggedSections.Length <= 0 || m_iPreviousCount != taggedSections.Length || m_LevelSectionsInTheSceneList.Count <= 0)
        {
            for (int iIndex = 0; iIndex < taggedSections.Length; iIndex++)
            {
                // Contains keeps an already known section from being added twice.
                if (!m_LevelSectionsInTheSceneList.Contains(taggedSections[iIndex]))
                {
                    m_LevelSectionsInTheSceneList.Add(taggedSections[iIndex]);
                }
            }

            m_iPreviousCount = taggedSections.Length;
        }

        CollectPlatformsInEachLevelSection();
    }

    /// <summary>
    /// For each section, refills its LevelSection sorted platform list and places its checkpoint
    /// and end-of-section markers from the farthest platform's right point.
    /// </summary>
    private void CollectPlatformsInEachLevelSection()
    {
        for (int iLevelSectionIndex = 0; iLevelSectionIndex < m_LevelSectionsInTheSceneList.Count; iLevelSectionIndex++)
        {
            // A destroyed section is removed and the whole pass stops, so at most one is pruned
            // per Update and later sections wait for the next pass.
            if (m_LevelSectionsInTheSceneList[iLevelSectionIndex] == null)
            {
                m_LevelSectionsInTheSceneList.RemoveAt(iLevelSectionIndex);
                return;
            }

            // Passing true includes inactive child platforms.
            Platform[] platforms = m_LevelSectionsInTheSceneList[iLevelSectionIndex].GetComponentsInChildren<Platform>(true);

            SortedList<float, GameObject> sortedList = m_LevelSectionsInTheSceneList[iLevelSectionIndex].GetComponent<LevelSection>().m_PlatformList;

            // Cleared each pass so that platforms removed from the section drop out.
            sortedList.Clear();

            for (int iPlatformsIndex = 0; iPlatformsIndex < platforms.Length; iPlatformsIndex++)
            {
                Vector3 centerofSectionPos = m_LevelSectionsInTheSceneList[iLevelSectionIndex].transform.position;
                Vector3 rightOfPlatformPos = platforms[iPlatformsIndex].m_OutOfScreenCheckObject.transform.position;

                // Keys are distances from the section centre to each platform's right edge point;
                // platforms at an equal distance share one key.
                sortedList[Vector3.Distance(centerofSectionPos, rightOfPlatformPos)] = platforms[iPlatformsIndex].gameObject;

            }

            // A section with no platforms yet has no right point to place its checkpoint by.
            if (sortedList.Count == 0)
                continue;

            // The last value has the largest key: the point farthest from the centre in
            // straight-line distance, which need not be the one with the largest x.
            GameObject FurthestPlatformRightPointObject = sortedList.Values[sortedList.Values.Count - 1].GetComponent<Platform>().m_OutOfScreenCheckObject;

            GameObject checkPointObj =  m_LevelSectionsInTheSceneList[iLevelSectionIndex].GetComponent<LevelSection>().m_CheckPoint;

            Vector3 FurthestRight = FurthestPlatformRightPointObject.transform.position;
            Vector3 centerOfSection = m_LevelSectionsInTheSceneList[iLevelSectionIndex].transform.position;

            // The checkpoint sits halfway in x between the centre and that point, at y = 0 and z =
            // 0: a centre x of 10 and a right point x of 50 give x 30.
            checkPointObj.transform.position = new Vector3((centerOfSection.x + (FurthestRight.x - centerOfSection.x) * 0.5f), 0, 0);

            // The end marker takes the right point's x and the section centre's y, with z fixed at
            // 0.
            m_LevelSectionsInTheSceneList[iLevelSectionIndex].GetComponent<LevelSection>().m_EndOfSection.transform.position = new Vector3(FurthestRight.x,
                                                                                                                                            centerOfSection.y,
                                                                                                                                            0.0f);
        }
    }
}
