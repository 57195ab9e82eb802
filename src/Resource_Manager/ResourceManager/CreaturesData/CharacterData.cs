/*
 * Loads creature rows and the per-level experience table from the "CharacterData" asset of the
 * "Gd_A" bundle, attaches their localized names and serves lookups by creature index or level.
 * Create3DModel builds a model for a creature. It instantiates the prefab and the material named
 * by the creature's paths and rebinds their shaders by name. It can switch to the transcend decal
 * shader through Set2ndTranscendShader, then puts the material on the first suitable renderer.
 * InitResCreatures must run after InitLanguagePack, because it reads the language arrays by the
 * same position as the creature rows.
 */
using UnityEngine;
using System.Collections.Generic;
using Launch;

////////////////////////////////////////////////////////////////
/// InitResCreatures
////////////////////////////////////////////////////////////////
public partial class ResouceManager : MonoBehaviour
{
    public void InitResCreatures()
    {
        AssetBundleContainer AssetContainer = AssetBundleManager.instance.GetAssetBundle("Gd_A");

        Object AssetObject = null;
        AssetObject = AssetContainer.GetAssetObject("CharacterData");

        GameObject CreepData = (GameObject)AssetObject;

        CharacterDataStorage creepStorage = CreepData.GetComponent<CharacterDataStorage>();

        for (int i = 0; i < creepStorage.data.Length; ++i)
        {
            // ResCreature is a reference type (GetRes can return null), so writing the names
            // through tmpCreep changes the entry stored in DicCreatures below. The LanguagePack
            // arrays run parallel to creepStorage.data: row i takes text i, so both must keep the
            // same order.
            ResCreature tmpCreep = creepStorage.data[i];
            
            tmpCreep.Name        = LanguagePack.ResCreature_Name[i];
            tmpCreep.SecondsName = LanguagePack.ResCreature_SecondsName[i];
            tmpCreep.ClassName   = LanguagePack.ResCreature_ClassName[i];

            // Dictionary.Add throws on a repeated Index, so two rows sharing an Index stop the
            // load.
            DicCreatures.Add(creepStorage.data[i].Index, creepStorage.data[i]);
        }

        for (int i = 0; i < creepStorage.ExpData.Length; ++i)
        {
            int exp = creepStorage.ExpData[i];

            // Levels start at 1: ExpData[0] becomes level 1 and ExpData[4] becomes level 5.
            DicExp.Add(i + 1, exp);
        }
    }

    public int GetExp(int Level)
    {
        // Unknown levels, including 0 and any level past the last ExpData entry, give -1 instead
        // of throwing.
        if (DicExp.ContainsKey(Level) == false)
        {
            return -1;
        }

        return DicExp[Level];
    }

    public ResCreature GetRes(int iIndex)
    {
        if (DicCreatures.ContainsKey(iIndex) == false)
        {
            // null marks an index with no creature row, which Create3DModel uses to fail early.
            return null;
        }

        return DicCreatures[iIndex];
    }

    public Dictionary<int, ResCreature> GetCreatureDic()
    {
        // The live cache is returned, so changes made by the caller affect every later lookup.
        return DicCreatures;
    }

    /// <summary>
    /// 3D 모델을 생성해준다.
    /// </summary>
    /// <param name="iResIndex">ResCreatures안의 Index값</param>
    /// <param name="ShaderType">0: 일반 Shder, 1: 초월형</param>
    public bool Create3DModel(int iResIndex, out GameObject outModel, out Material outMaterial, int ShaderType = 0, Unit ut = null)
    {
        //Creature 참조
        ResCreature res = GetRes(iResIndex);
        // The out values are set first so that every false return leaves the caller with a null
        // model and material.
        outModel = null;
        outMaterial = null;
        if (res == null)
        {
            return false;
        }

        // An empty model path means there is nothing to instantiate, so the method fails here.
        if (res.ResModelPath == string.Empty)
        {
            return false;
        }

        Object tempModel = null;
        string[] strAssetName;
        AssetBundleContainer container = null;

        if(Launch.LaunchConfig.IsCountryCode(eCountryCode.CHN))
        {
            // In the CHN configuration the prefab comes from the Resources folder under the
            // BundleData prefix instead of from an asset bundle.
            tempModel = Resources.Load(strBundleDataPath + res.ResModelPath);
        
        }else
        {
            // Otherwise ResModelPath holds a bundle name and an asset name split by a slash:
            // "Bundle/Asset" opens bundle "Bundle" and loads "Asset" from it.
            strAssetName = res.ResModelPath.Split('/');
            container = AssetBundleManager.instance.GetAssetBundle(strAssetName[0]);
            tempModel = container.GetAssetObject(strAssetName[1]);
        }
     
        outModel = Instantiate(tempModel, Vector3.zero, Quaternion.identity) as GameObject;

        // 3D 모델로드 시, 쉐이더가 AssetBundle에서 로드된게 아니라 Resources폴더에 해당하는 것으로 잡히면서 검은색으로 보이는 현상 발견
        // 모델에서 사용하는 쉐이더를 AssetBundle에 있는 쉐이더로 다시 잡아준다
        var rendererArray = outModel.GetComponentsInChildren<Renderer>();
        // sharedMaterials are the material assets themselves, so this shader rebinding also
        // reaches every other user of those materials.
        for (int i = 0; i < rendererArray.Length; ++i)
        {
            var rendererMaterialArray = rendererArray[i].sharedMaterials;
            for (int j = 0; j < rendererMaterialArray.Length; ++j )
            {
                rendererMaterialArray[j].shader = Shader.Find(rendererMaterialArray[j].shader.name);
            }
        }

        strAssetName = res.ResMtrlPath.Split('/');
        container = AssetBundleManager.instance.GetAssetBundle(strAssetName[0]);
        // The material follows the same rule as the model: Resources under the BundleData prefix
        // for CHN, otherwise the asset named after the slash in ResMtrlPath.
        if(Launch.LaunchConfig.IsCountryCode(eCountryCode.CHN))
        {
        tempModel = Resources.Load(strBundleDataPath + res.ResMtrlPath);
        
        }else
        {
            tempModel = container.GetAssetObject(strAssetName[1]);
        }

        // The material is instantiated, so the shader and texture changes below touch only this
        // copy and not the loaded asset.
        outMaterial = Instantiate(tempModel, Vector3.zero, Quaternion.identity) as Material;
        // ShaderType values other than 0 and 1 keep the instantiated material's shader as it is.
        if(ShaderType == 0)
        {
            // 모델로드와 동일하게 쉐이더를 AssetBundle에 있는 쉐이더로 다시 잡아준다
            outMaterial.shader = Shader.Find(outMaterial.shader.name);
        }else if(ShaderType == 1)
        {
            this.Set2ndTranscendShader(outModel, outMaterial, null);
        }

        // Only one renderer receives the material: a SkinnedMeshRenderer is preferred, then a
        // MeshRenderer, then any Renderer in the hierarchy. If none exists, the material stays
        // unassigned but is still returned.
        Renderer modelRenderer = outModel.GetComponentInChildren<SkinnedMeshRenderer>();
        if (modelRenderer != null)
        {
            modelRenderer.material = outMaterial;
        }
        else
        {
            modelRenderer = outModel.GetComponentInChildren<MeshRenderer>();
            if (modelRenderer != null)
            {
                modelRenderer.material = outMaterial;
            }
            else
            {
                modelRenderer = outModel.GetComponentInChildren<Renderer>();
                if (modelRenderer != null)
                {
                    modelRenderer.material = outMaterial;
                }
            }
        }


        // Only a component on the root object is found here; ut, null by default, is handed to its
        // Init.
        ImmotalEffect imEffect = outModel.GetComponent<ImmotalEffect>();
        if (imEffect != null)
        {
            imEffect.Init(ut);
        }

        return true;
    }

    /// <summary>
    /// 초월형 쉐이더를 추가한다. TranscendEffect 와는 역할이 겹칠 수 있긴 한데...
    /// </summary>
    public void Set2ndTranscendShader(GameObject Model, Material mtrl, Unit ut= null)
    {
        // Both the decal shader and the texture are looked up by fixed paths. The texture goes
        // into the material property named by TranscendTexturePropertyName.
        mtrl.shader = UnityEngine.Shader.Find(TranscendShaderPath);
        mtrl.SetTexture(TranscendTexturePropertyName, (Texture)Resources.Load(TranscendTexturePath));

        //이펙트 추가
        if (Model.GetComponent<TranscendEffect>() == null)
        {
            // Reached only when the model has no TranscendEffect yet, so repeated calls do not add
            // a second one; the new effect is initialised with ut.
            TranscendEffect transEffect = Model.AddComponent<TranscendEffect>();
            transEffect.Init(ut);
        }
    }

    /// <summary>
    /// Convenience overload that drops the material and the success flag. On any failure the
    /// returned model is null, and no Unit is passed on.
    /// </summary>
    public GameObject Create3DModel(int iResIndex, int ShaderType = 0)
    {
        GameObject model;
        Material mtrl;
        Create3DModel(iResIndex, out model, out mtrl, ShaderType);

        return model;
    }
}
