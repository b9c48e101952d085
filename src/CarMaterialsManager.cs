/*
 * Builds, for each car, a table of the materials each renderer uses plus optional damaged copies
 * of them, and sets the reflection cubemap by level. DoFirstSetup walks every child MeshRenderer
 * and collects its shared materials into a default list with no duplicates. When the car has a
 * damaged shader, it also creates one damaged copy per distinct source material and records, for
 * each slot, its index into both lists. ApplyCubemap reads the level id from the OTR_GameManager
 * on the same object.
 */
using UnityEngine;
using System.Collections.Generic;
using SBS.Math;

[AddComponentMenu("OTR/CarMaterialsManager")]
public class CarMaterialsManager : MonoBehaviour
{
    public Cubemap vegasCubemap;
    public Cubemap defaultCubemap;

    /// <summary>
    /// One renderer plus, for each submesh slot, an index into the default list and one into the
    /// damage list; both arrays have the renderer's material count.
    /// </summary>
    public class MeshMaterialsPair
    {
        public MeshRenderer renderer;
        public int[] defaultMaterialIndices;
        public int[] damageMaterialIndices;
        
        public MeshMaterialsPair(MeshRenderer _renderer, int subMeshCount)
        {
            renderer = _renderer;
            defaultMaterialIndices = new int[subMeshCount];
            damageMaterialIndices = new int[subMeshCount];
        }
    }
    
    public void DoFirstSetup(
                             CarMaterials component,
                             out List<MeshMaterialsPair> pairs,
                             out List<Material> defaultMaterials,
                             out List<Material> damageMaterials)
    {
        pairs = new List<MeshMaterialsPair>();
        // Maps each source material to its damaged copy's index, so a material shared by several
        // slots or renderers gets only one copy.
        Dictionary<Material,int> materialMap = new Dictionary<Material, int>();
        defaultMaterials = new List<Material>();
        damageMaterials = new List<Material>();
        
        MeshRenderer[] renderers = component.gameObject.GetComponentsInChildren<MeshRenderer>();
        
        foreach(MeshRenderer renderer in renderers)
        {
            Material[] materials = renderer.sharedMaterials;
            
            MeshMaterialsPair pair = new MeshMaterialsPair(renderer, materials.Length);
            int i = 0;
            foreach(Material mat in materials)
            {
                // IndexOf keeps the default list free of duplicates; for example, slots A,B,A give
                // indices 0,1,0.
                int defaultMatIndex = defaultMaterials.IndexOf(mat);
                // Stays -1 when no damaged shader is set, and damageMaterials then stays empty.
                int damagedMatIndex = -1;
                
                if(defaultMatIndex == -1)
                {
                    defaultMatIndex = defaultMaterials.Count;
                    defaultMaterials.Add(mat);
                }
                
                // In case we have a true over-ridden shader.
                if(component.damagedShader != null)
                {
                    if(!materialMap.TryGetValue(mat, out damagedMatIndex))
                    {
                        damagedMatIndex = damageMaterials.Count;
                        Material newMat = new Material(component.damagedShader);
                        // The copy takes the source's properties under the damaged shader and then
                        // gets the component's damaged texture as _DamagedTex.
                        newMat.CopyPropertiesFromMaterial(mat);
                        newMat.SetTexture("_DamagedTex", component.damagedTexture);
                        damageMaterials.Add(newMat);
                        materialMap.Add(mat, damagedMatIndex);
                    }
                }
                
                
                pair.defaultMaterialIndices[i] = defaultMatIndex;
                pair.damageMaterialIndices[i] = damagedMatIndex;
                
                i++;
            }
                
            pairs.Add(pair);
        }
    }
    
    public void ApplyCubemap(List<Material> defaultMaterials)
    {
        OTR_GameManager gameManager = gameObject.GetComponent<OTR_GameManager>();    
        // Level ids of 1 or less use vegasCubemap; all others use defaultCubemap.
        bool isVegas = (gameManager.LevelId <= 1);
        foreach(Material mat in defaultMaterials)
        {
            // Materials whose shader has no _Cube property are left untouched.
            if(mat.HasProperty("_Cube"))
                mat.SetTexture("_Cube", isVegas ? vegasCubemap : defaultCubemap);
        } 
    }
}
