// Stand-in for the host program's plug-in interface (CustomTypeInterface): the members the host
// calls on a custom type factory.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CustomTypeInterface
{
    public interface ICustomTypeFactory
    {
        string GetBuildParam(GameObject obj);
        List<string> GetDependResourceIDs(GameObject go);
        void Load(string buildParam, Action<bool, GameObject> loadFinished, Action<float> loadProgress, object data = null);
    }
}
