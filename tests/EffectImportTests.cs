/*
 * Drives EffectImport through ICustomTypeFactory as the host does. xUnit makes a new instance for
 * each test, so each test has its own temporary server folder, factory, progress list and call
 * count. Serve writes the detail whose taxon codes pick the build path, plus the asset file. Load
 * returns what factory.Load's callback received, which works only because the stubs call their
 * callbacks inline.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CustomTypeInterface;
using ResTransfer;
using UnityEngine;
using VL.EffectCore;
using VL.EffectCore.ParticleModuleHelp;
using VLResFactory;
using Xunit;

namespace EffectAdpter.Tests
{
    /// <summary>
    /// Drives the plug-in as the host does, on a stand-in server folder that each test writes anew.
    /// </summary>
    public class EffectImportTests
    {
        /// <summary>
        /// One part, "spark", so a config-built effect gets a copy of the spark bundle as a child;
        /// the 2.5 comes back from GetSingleTime in ControlsALoadedEffect. The text is 70 bytes.
        /// </summary>
        private const string ConfigText = "{\"OriginalId\": \"fire-original\", \"SingleTime\": 2.5, \"Parts\": [\"spark\"]}";
        private readonly ICustomTypeFactory factory = new EffectImport();
        private readonly List<float> progress = new List<float>();
        private int calls;

        public EffectImportTests()
        {
            ResServer.Folder = Directory.CreateTempSubdirectory().FullName;
            // RT022 marks "fire" as config-built, and RT006 marks "spark" as a bundle whose text
            // names the prefab "Spark".
            Serve("fire", ConfigText, "RT022");
            Serve("spark", "Spark", "RT006");
        }

        /// <summary>Serves an asset (none where null) with one category per taxon code, in order.</summary>
        private static void Serve(string id, string asset, params string[] taxoncodes)
        {
            // The braces are doubled to escape them: codes ["XX", "RT006"] give "c0":
            // [{"taxoncode": "XX"}], "c1": [{"taxoncode": "RT006"}].
            IEnumerable<string> categories = taxoncodes.Select((code, i) => $"\"c{i}\": [{{\"taxoncode\": \"{code}\"}}]");
            File.WriteAllText(Path.Combine(ResServer.Folder, id + ".detail.json"), "{\"categoryInfo\": {" + string.Join(", ", categories) + "}}");
            // With no asset, the stub ResFactory finds no .asset file and reports a download
            // error.
            if (asset != null)
            {
                File.WriteAllText(Path.Combine(ResServer.Folder, id + ".asset"), asset);
            }
        }

        private GameObject Load(string id, bool listen = true)
        {
            GameObject result = null;
            factory.Load(id, delegate(bool ok, GameObject go)
            {
                calls++;
                // ok must be true exactly when an object is handed back.
                Assert.Equal(ok, go != null);
                result = go;
            }, listen ? progress.Add : (Action<float>)null);
            return result;
        }

        [Fact]
        public void LoadsConfigBuiltEffect()
        {
            GameObject go = Load("fire");
            VLEffectModule module = go.GetComponent<EffectModule3DP>().EffectModule;
            // The test expects the component on the module's Display object itself, already
            // playing.
            Assert.Same(module.Display, go);
            Assert.True(module.Playing);
            Assert.Equal("Spark(Clone)", go.transform.GetChild(0).gameObject.name);
        }

        [Fact]
        public void LoadsBundleBuiltEffectAsACopy()
        {
            GameObject go = Load("spark");
            GameObject prefab = null;
            // The cached prefab keeps its own name and carries no component, so the test expects
            // the effect to be built on the copy only.
            ResFactory.Instance.LoadRes(LoaderResType.Bundle, "spark", data => prefab = (GameObject)data.Get());
            Assert.Equal("Spark(Clone)", go.name);
            Assert.Equal("Spark", prefab.name);
            Assert.Null(prefab.GetComponent<EffectModule3DP>());
            Assert.Equal("spark", go.GetComponent<EffectModule3DP>().ResID);
            Assert.Null(go.GetComponent<EffectModule3DP>().DependResList);
        }

        [Theory]
        [InlineData(null, null)]    // no detail for the ID
        [InlineData("RT022", null)] // download error
        [InlineData("RT006", null)]
        [InlineData("RT022", "")]   // empty config
        [InlineData("RT022", "{\"OriginalId\": ")] // malformed config
        [InlineData("RT006", "")]   // a bundle that holds no prefab
        public void ReportsFailure(string taxoncode, string asset)
        {
            // With no taxon code nothing is served and the detail lookup answers null; a null
            // asset gives a download error, and an empty one gives an empty config or a bundle
            // with no prefab.
            if (taxoncode != null)
            {
                Serve("broken", asset, taxoncode);
            }
            Assert.Null(Load("broken"));
            Assert.Equal(1, calls);
        }

        [Theory]
        [InlineData(true, "RT022", "RT006")]
        [InlineData(true, "XX", "MS003001000", "RT006")]
        [InlineData(false, "RT006", "RT022")]
        [InlineData(null, "XX")] // no known code: a failure
        public void FirstKnownTaxonCodePicksThePath(bool? config, params string[] taxoncodes)
        {
            // A bundle text is served only where the bundle path is expected; the lone "XX" row
            // expects a failure.
            Serve("mixed", config == false ? "Spark" : ConfigText, taxoncodes);
            GameObject go = Load("mixed");
            Assert.Equal(1, calls);
            Assert.Equal(config == null, go == null);
            if (config != null)
            {
                // Only a config-built effect is expected to report a non-null dependency list,
                // which tells which path ran.
                Assert.Equal(config, factory.GetDependResourceIDs(go) != null);
            }
        }

        [Theory]
        [InlineData("fire")]
        [InlineData("spark")]
        public void ProgressReachesTheListener(string id)
        {
            Load(id);
            Assert.True(progress.Count > 0);
            // Sorting must not change the list. The stub server reports Position/Length after each
            // 32-byte chunk, so the 70-byte config gives 32/70, 64/70, then 1, and the 5-byte
            // "Spark" gives a single 1.
            Assert.Equal(progress.OrderBy(p => p), progress);
            Assert.Equal(1f, progress.Last());
            Assert.NotNull(Load(id, listen: false));
        }

        [Fact]
        public void ReadsIdAndDependenciesBack()
        {
            GameObject go = Load("fire");
            Assert.Equal("fire", factory.GetBuildParam(go));
            Assert.Equal(new[] { "fire-original" }, factory.GetDependResourceIDs(go));
            // Both a null object and one without the component must give null from each call.
            foreach (GameObject other in new[] { null, new GameObject("plain") })
            {
                Assert.Null(factory.GetBuildParam(other));
                Assert.Null(factory.GetDependResourceIDs(other));
            }
        }

        [Fact]
        public void ControlsALoadedEffect()
        {
            EffectModule3DP effect = Load("fire").GetComponent<EffectModule3DP>();
            VLEffectModule module = effect.EffectModule;
            effect.SetAppearType(AppearType.FadeIn);
            effect.SetDisappearType(DisappearType.FadeOut, 1f);
            effect.SetColor(new Color(1f, 0f, 0f));
            effect.SetScale(2f);
            effect.SetCount(4);
            // The appear time of 3 is expected even though no time is passed to SetAppearType.
            Assert.Equal((AppearType.FadeIn, 3f, DisappearType.FadeOut, 1f), (module.AppearType, module.AppearTime, module.DisappearType, module.DisappearTime));
            Assert.Equal((1f, 2f, 4), (module.Color.r, module.Scale, module.Count));
            Assert.Equal(2.5f, effect.GetSingleTime());
            PlayController controller = effect.GetParticleController();
            Assert.Equal(1, controller.Times);
            Assert.Same(controller, effect.GetParticleController());

            EffectModule3DP bundleBuilt = Load("spark").GetComponent<EffectModule3DP>();
            // The bundle-built effect takes the same calls without failing but has no single time,
            // so 0 is expected.
            bundleBuilt.SetAppearType(AppearType.FadeIn);
            bundleBuilt.SetDisappearType(DisappearType.FadeOut);
            bundleBuilt.SetColor(new Color(1f, 0f, 0f));
            bundleBuilt.SetScale(2f);
            bundleBuilt.SetCount(4);
            Assert.Equal(0f, bundleBuilt.GetSingleTime());
        }

        [Fact]
        public void LoaderHandsOnACopyOrNull()
        {
            // The empty bundle text makes the stub ResFactory hand back no prefab.
            Serve("hollow", "", "RT006");
            List<GameObject> answers = new List<GameObject>();
            // A served bundle, an ID with nothing served, the empty bundle and a non-string;
            // exactly four answers must arrive, the first a copy and the rest null.
            foreach (object data in new object[] { "spark", "missing", "hollow", 42 })
            {
                new EffectModule3DPLoader().LoadObjectByData(data, answers.Add);
            }
            Assert.Equal("Spark(Clone)", answers[0].name);
            Assert.Equal(new GameObject[] { null, null, null }, answers.Skip(1));
        }
    }
}
