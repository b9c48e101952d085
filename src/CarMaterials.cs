/*
 * Swaps a car's renderer materials between a shared default set and a per-car damaged set, and
 * fades the damaged look in over one second after the swap. The manager builds the material lists
 * and the per-renderer index tables on the first Resurrect, so OnLevelStarted must run before Die
 * or Update can use them. Die then moves the renderers to the damaged copies and stores the start
 * time that Update reads.
 */
using UnityEngine;
using System.Collections.Generic;
using SBS.Math;

[AddComponentMenu("OTR/CarMaterials")]
public class CarMaterials : MonoBehaviour 
{
    public Shader damagedShader;
    public Texture damagedTexture;

    protected CarMaterialsManager manager;

    /// <summary>
    /// Each pair maps one renderer's material slots to positions in defaultMats and damageMats.
    /// </summary>
    protected List<CarMaterialsManager.MeshMaterialsPair> pairs;
    protected List<Material> defaultMats;
    protected List<Material> damageMats;            // these are per car
    /// <summary>
    /// Negative means the car is not dying; Update animates only while this holds a start time
    /// above zero.
    /// </summary>
    protected float diedTimer = -1.0f;
    
    private void Resurrect()
    {
        // Setup happens once; later calls reuse the lists and only reapply the cubemaps and the
        // default materials.
        if(manager == null)
        {
            manager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<CarMaterialsManager>();
            manager.DoFirstSetup(this, out pairs, out defaultMats, out damageMats);
        }
        
        // Apply cubemap to the car's materials
        manager.ApplyCubemap(defaultMats);
        manager.ApplyCubemap(damageMats);
        
        foreach(CarMaterialsManager.MeshMaterialsPair pair in pairs)
        {
            Material[] mats = new Material[pair.defaultMaterialIndices.Length];
            int i = 0;
            foreach(int index in pair.defaultMaterialIndices)
            {
                mats[i++] = defaultMats[index];
            }
            // The whole array is assigned back, so the renderer takes the new slot list in one
            // step.
            pair.renderer.sharedMaterials = mats;
        } 
        
        diedTimer = -1.0f;
    }
    
    private void OnLevelStarted()
    {
        Resurrect();
    }
    
    private void Die()
    {
        // With no damaged shader the manager makes no damage copies, so the car keeps its default
        // look.
        if(damageMats.Count == 0)
            return;
        
        foreach(CarMaterialsManager.MeshMaterialsPair pair in pairs)
        {
            Material[] mats = new Material[pair.defaultMaterialIndices.Length];
            int i = 0;
            foreach(int index in pair.damageMaterialIndices)
            {
                mats[i++] = damageMats[index];
            }
            pair.renderer.sharedMaterials = mats;
        } 
        
        // Update treats only values above zero as active, so this must be a positive clock reading
        // to start the fade.
        diedTimer = TimeManager.Instance.MasterSource.TotalTime;
    }
    
    private void Update()
    {
        if(diedTimer > 0.0f)
        {
            float now = TimeManager.Instance.MasterSource.TotalTime;
            // Seconds since Die, clamped to 1. For example, 0.25 s gives _Damage 0.25 and a
            // reflection and specular grey of 0.75.
            float tCoef = now - diedTimer;
            if(tCoef > 1.0f)
               tCoef = 1.0f;
               
            float v = 1.0f - tCoef;
            
            foreach(Material mat in damageMats)
            {
                mat.SetFloat("_Damage", tCoef);
                mat.SetColor("_ReflectColor", new Color(v,v,v,0.5f));
                mat.SetColor("_SpecColor", new Color(v,v,v,0.5f));
            }
        }
    }
    
}
