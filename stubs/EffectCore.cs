// Stand-in for the effect system (VL.EffectCore): builds a module from a plain JSON config
// {"OriginalId": "...", "SingleTime": 2.5, "Parts": ["<bundle id>", ...]} and keeps what it is
// told, so it can be read back. Nothing is rendered.
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;
using VL.EffectCore.ParticleModuleHelp;

namespace VL.EffectCore.ParticleModuleHelp
{
    public enum AppearType
    {
        Immediate,
        FadeIn
    }

    public enum DisappearType
    {
        Immediate,
        FadeOut
    }

    public class PlayController : MonoBehaviour
    {
        public int Times { get; set; }
    }
}

namespace VL.EffectCore
{
    public interface IEffectModuleResouceLoader
    {
        void LoadObjectByData(object data, Action<GameObject> OnFinish);
    }

    public class VLEffectModuleData
    {
        public string OriginalId { get; set; }
    }

    public class VLEffectModule
    {
        public GameObject Display { get; set; }
        public VLEffectModuleData Data { get; set; }
        public float SingleTime { get; set; }
        public bool Playing { get; private set; }
        public AppearType AppearType { get; private set; }
        public float AppearTime { get; private set; }
        public DisappearType DisappearType { get; private set; }
        public float DisappearTime { get; private set; }
        public Color Color { get; private set; }
        public float Scale { get; private set; }
        public int Count { get; private set; }

        public void Play() { Playing = true; }
        public float GetSingleTime() { return SingleTime; }
        public void SetColor(Color color) { Color = color; }
        public void SetScale(float value) { Scale = value; }
        public void SetCount(int value) { Count = value; }

        public void SetAppearType(AppearType type, float time)
        {
            AppearType = type;
            AppearTime = time;
        }

        public void SetDisappearType(DisappearType type, float time)
        {
            DisappearType = type;
            DisappearTime = time;
        }
    }

    public class VLEffectModuleImporter
    {
        private readonly IEffectModuleResouceLoader loader;

        public VLEffectModuleImporter(IEffectModuleResouceLoader loader)
        {
            this.loader = loader;
        }

        /// <summary>Fetches each part through the loader, hangs it under Display (a null answer is
        /// skipped), and calls done once every part has answered.</summary>
        public void Import(JObject config, Action<VLEffectModule> done)
        {
            string originalId = (string)config["OriginalId"];
            VLEffectModule module = new VLEffectModule
            {
                Display = new GameObject(originalId),
                Data = new VLEffectModuleData { OriginalId = originalId },
                SingleTime = (float?)config["SingleTime"] ?? 0f
            };
            JArray parts = config["Parts"] as JArray ?? new JArray();
            int waiting = parts.Count;
            if (waiting == 0)
            {
                done(module);
            }
            foreach (JToken part in parts)
            {
                loader.LoadObjectByData((string)part, delegate(GameObject go)
                {
                    if (go)
                    {
                        go.transform.SetParent(module.Display.transform);
                    }
                    if (--waiting == 0)
                    {
                        done(module);
                    }
                });
            }
        }
    }
}
