/*
 * Loads an effect resource by its id and hands back a GameObject through a callback. Load asks
 * ResTransferCompontent for the resource's details and picks a path from the taxon codes of its
 * category items. The config tags lead to LoadConfigAsset, which downloads a text file, parses it
 * as JSON and builds a VLEffectModule through VLEffectModuleImporter. The bundle tag leads to
 * LoadABAsset, which downloads an asset bundle and clones its prefab. Either path attaches an
 * EffectModule3DP that records the id, and GetBuildParam and GetDependResourceIDs later read it
 * back from the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResTransfer;
using VLResFactory;
using VL.EffectCore;
using CustomTypeInterface;

namespace EffectAdpter
{
    public class EffectImport : ICustomTypeFactory
    {
        /// <summary>
        /// Object built by the latest successful load on either path; each success overwrites it.
        /// </summary>
        private GameObject m_goModel;
        /// <summary>
        /// Taxon codes matched in Load: this one and ConfigTag_3dArt select the JSON config path,
        /// ABTag selects the asset bundle path.
        /// </summary>
        static private string ConfigTag = "RT022";
        static private string ConfigTag_3dArt = "MS003001000";
        static private string ABTag = "RT006";

        /// <summary>
        /// Returns the id recorded by a load, read from the object's EffectModule3DP; null when the
        /// object is missing or has no such component.
        /// </summary>
        public string GetBuildParam(GameObject obj)
        {
            if (obj)
            {
                EffectModule3DP effectModule = obj.GetComponent<EffectModule3DP>();
                if (effectModule)
                {
                    return effectModule.ResID;
                }
            }
            return null;
        }

        /// <summary>
        /// For config-loaded effects this is a one-item list holding the module data's OriginalId;
        /// for bundle-loaded effects it is null, as it is for objects without EffectModule3DP.
        /// </summary>
        public List<string> GetDependResourceIDs(GameObject go)
        {
            if (go)
            {
                EffectModule3DP effectModule = go.GetComponent<EffectModule3DP>();
                if (effectModule)
                {
                    return effectModule.DependResList;
                }
            }
            return null;
        }

        /// <summary>
        /// loadFinished runs once at most. If no category item carries a known taxon code, it is
        /// called with false.
        /// </summary>
        public void Load(string buildParam, Action<bool, GameObject> loadFinished, Action<float> loadProgress, object data = null)
        {
            Debug.Log("In Get Detail Info");
            ResTransferCompontent.Instance.GetResDetail(buildParam, delegate(ResourceInfoData detailInfo)
            {
                if(detailInfo == null)
                {
                    loadFinished(false, null);
                    return;
                }

                // Categories and items are scanned in enumeration order and the first item
                // matching any tag decides. For example, a config-tagged item found before an
                // ABTag item gives the config path, and the ABTag item is never looked at.
                foreach(string key in detailInfo.categoryInfo.Keys)
                {
                    foreach (CategoryItem item in detailInfo.categoryInfo[key])
                    {
                        if (item.taxoncode.Equals(ConfigTag) || item.taxoncode.Equals(ConfigTag_3dArt))
                        {
                            LoadConfigAsset(buildParam, loadFinished, loadProgress);
                            return;
                        }
                        else if(item.taxoncode.Equals(ABTag))
                        {
                            LoadABAsset(buildParam, loadFinished, loadProgress);
                            return;
                        }
                    }
                        
                }
                // Reached when details exist but no item matched, including when categoryInfo
                // holds no items.
                loadFinished(false, null);
            });
        }

        private void LoadConfigAsset(string guid, Action<bool, GameObject> loadFinished, Action<float> loadProgress)
        {
            Debug.Log("In Load ConfigAsset");
            ResFactory.Instance.GetAssetFile(guid, delegate(DownloadData info)
            {
                // Success needs both download data and an empty Error; otherwise the error, or a
                // fallback text, is logged and false is reported.
                if (info != null && string.IsNullOrEmpty(info.Error))
                {
                    // The downloaded file is read as text from its local path. Each failure below
                    // (no object, non-string or empty text, JSON that fails to parse) reports
                    // false rather than throwing.
                    ResFactory.Instance.LoadResByPath(LoaderResType.TextCommon, info.LocalPath, delegate(ResLoaderData objData)
                    {
                        object obj = objData.Get();
                        if (obj == null)
                        {
                            loadFinished(false, null);
                            return;
                        }

                        string configText = obj as string;
                        if (string.IsNullOrEmpty(configText))
                        {
                            loadFinished(false, null);
                            return;
                        }

                        JObject json;
                        try
                        {
                            json = JObject.Parse(configText);
                        }
                        catch (JsonReaderException)
                        {
                            loadFinished(false, null);
                            return;
                        }
                        // The importer is given an EffectModule3DPLoader, whose LoadObjectByData
                        // downloads a bundle by id and returns a fresh instance of its prefab.
                        VLEffectModuleImporter importer = new VLEffectModuleImporter(new EffectModule3DPLoader());
                        importer.Import(json, delegate(VLEffectModule module)
                        {
                            // The imported module is started and its Display object is placed at
                            // the origin of its parent. The attached EffectModule3DP keeps the
                            // module, so its setters can forward appear, disappear, color, scale
                            // and count changes.
                            module.Play();
                            m_goModel = module.Display;
                            m_goModel.transform.localPosition = Vector3.zero;
                            EffectModule3DP effectModule = m_goModel.AddComponent<EffectModule3DP>();
                            effectModule.ResID = guid;
                            // OriginalId becomes the only dependency that GetDependResourceIDs
                            // reports.
                            effectModule.DependResList = new List<string>() { module.Data.OriginalId };
                            effectModule.EffectModule = module;
                            loadFinished(true, m_goModel);
                        });
                    });
                }
                else
                {
                    Debug.Log(info != null ? info.Error : "No download data");
                    loadFinished(false, null);
                }
            }, delegate(DownloadProgress progress)
            {
                // The progress delegate yields a double, which is narrowed to float for the
                // optional loadProgress listener.
                double per = progress();
                if (loadProgress != null)
                {
                    loadProgress((float)per);
                }
            }, false, "CONFIG_FILE");
        }

        private void LoadABAsset(string guid, Action<bool, GameObject> loadFinished, Action<float> loadProgress)
        {
            Debug.Log("In Load ABAsset");
            ResFactory.Instance.GetAssetFile(guid, delegate(DownloadData info)
            {
                if (info != null && string.IsNullOrEmpty(info.Error))
                {
                    // Here the local file is loaded as a bundle, and its object must be a
                    // GameObject prefab. Load uses a clone of that prefab.
                    ResFactory.Instance.LoadResByPath(LoaderResType.Bundle, info.LocalPath, delegate (ResLoaderData objData)
                    {
                        object obj = objData.Get();
                        if (obj == null)
                        {
                            loadFinished(false, null);
                            return;
                        }

                        GameObject prefab = obj as GameObject;
                        if(prefab == null)
                        {
                            loadFinished(false, null);
                            return;
                        }

                        m_goModel = GameObject.Instantiate(prefab);
                        m_goModel.transform.localPosition = Vector3.zero;
                        EffectModule3DP effectModule = m_goModel.AddComponent<EffectModule3DP>();
                        effectModule.ResID = guid;
                        // No VLEffectModule is attached here, so on this object the
                        // EffectModule3DP setters do nothing and GetSingleTime returns 0.
                        effectModule.DependResList = null;
                        loadFinished(true, m_goModel);
                    });
                }
                else
                {
                    Debug.Log(info != null ? info.Error : "No download data");
                    loadFinished(false, null);
                }
            }, delegate(DownloadProgress progress)
            {
                if (loadProgress != null)
                {
                    // Progress is read only when a listener exists.
                    double per = progress();
                    loadProgress((float)per);
                }
            });
        }
    }
}
