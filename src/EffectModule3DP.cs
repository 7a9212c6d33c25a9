/*
 * Component attached to every loaded effect object that records its resource id, its dependency
 * ids and, for config-built effects, the VLEffectModule. Its setters forward to that module and do
 * nothing when none is set, in which case GetSingleTime returns 0. GetParticleController adds a
 * PlayController on demand.
 */
using System.Collections.Generic;
using UnityEngine;
using VL.EffectCore;
using VL.EffectCore.ParticleModuleHelp;

namespace EffectAdpter
{
    public class EffectModule3DP : MonoBehaviour
    {
        private string _resID;
        public string ResID
        {
            set
            {
                _resID = value;
            }
            get
            {
                return _resID;
            }
        }

        /// <summary>
        /// Created on the first GetParticleController call and reused after that, so repeated calls
        /// add only one PlayController to this object.
        /// </summary>
        PlayController controller = null;

        public PlayController GetParticleController()
        {
            if (controller == null)
            {
                controller = gameObject.AddComponent<PlayController>();
                // Times is set to 1 only when the controller is first created; values that callers
                // set later are kept.
                controller.Times = 1;
            }
            return controller;
        }

        public VLEffectModule EffectModule { get; set; }

        public List<string> DependResList { get; set; }

        public void SetAppearType(AppearType type, float time = 3.0f)
        {
            if (EffectModule != null)
            {
                EffectModule.SetAppearType(type, time);
            }
        }

        public void SetDisappearType(DisappearType type, float time = 3.0f)
        {
            if(EffectModule != null)
            {
                EffectModule.SetDisappearType(type, time);
            }
        }

        public void SetColor(Color color)
        {
            if (EffectModule != null)
            {
                EffectModule.SetColor(color);
            }
        }

        public void SetScale(float value)
        {
            if (EffectModule != null)
            {
                EffectModule.SetScale(value);
            }
        }

        public void SetCount(int value)
        {
            if (EffectModule != null)
            {
                EffectModule.SetCount(value);
            }
        }

        public float GetSingleTime()
        {
            if (EffectModule != null)
            {
                return EffectModule.GetSingleTime();
            }
            return 0f;
        }
    }

}
