// Plays the host: points the stand-in resource server at a folder (RES_SERVER, by default the
// sample resources in stubs/), creates the plug-in as its custom type factory and loads each
// resource ID given on the command line.
using System;
using System.Collections.Generic;
using CustomTypeInterface;
using EffectAdpter;
using ResTransfer;
using UnityEngine;

ResServer.Folder = Environment.GetEnvironmentVariable("RES_SERVER") ?? "stubs/resources";
ICustomTypeFactory factory = new EffectImport();
foreach (string id in args)
{
    factory.Load(id, delegate(bool ok, GameObject go)
    {
        if (!ok)
        {
            Console.WriteLine($"{id}: load failed");
            return;
        }
        List<string> depends = factory.GetDependResourceIDs(go);
        List<string> parts = new List<string>();
        for (int i = 0; i < go.transform.childCount; i++)
        {
            parts.Add(go.transform.GetChild(i).gameObject.name);
        }
        Console.WriteLine($"{id}: loaded {go.name}; build param {factory.GetBuildParam(go)}; " +
            $"depends on {(depends == null ? "null" : "[" + string.Join(", ", depends) + "]")}; parts [{string.Join(", ", parts)}]; " +
            $"single time {go.GetComponent<EffectModule3DP>().GetSingleTime()} s");
    }, progress => Console.WriteLine($"{id}: downloaded {progress:P0}"));
}
