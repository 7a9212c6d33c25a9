/*
 * Supplies bundle-backed objects to VLEffectModuleImporter. Given an id, it downloads the asset
 * file, loads it as a bundle and passes a new instance of the prefab to OnFinish, or null on any
 * failure.
 */
using System;
using UnityEngine;
using VL.EffectCore;
using VLResFactory;

namespace EffectAdpter
{
    public class EffectModule3DPLoader : IEffectModuleResouceLoader
    {
        public void LoadObjectByData(object data, Action<GameObject> OnFinish)
        {
            // data is treated as the resource id; data that is not a string gives a null id.
            string guid = data as string;
            ResFactory.Instance.GetAssetFile(guid, delegate(DownloadData info)
            {
                if (info != null && string.IsNullOrEmpty(info.Error))
                {
                    // Loads by id through LoadRes, not by the downloaded LocalPath as EffectImport
                    // does.
                    ResFactory.Instance.LoadRes(LoaderResType.Bundle, guid, delegate (ResLoaderData objData)
                    {
                        GameObject prefab = objData.Get() as GameObject;
                        if (prefab == null)
                        {
                            OnFinish(null);
                            return;
                        }

                        OnFinish(GameObject.Instantiate(prefab));
                    });
                }
                else
                {
                    OnFinish(null);
                }
            });
        }
    }
}
