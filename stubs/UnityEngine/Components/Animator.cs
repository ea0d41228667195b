// Stand-in for the Unity engine (UnityEngine): the animator. There are no animation clips: Play enters a state at
// once (no transitions), and the state's normalized time runs on game time over StateLength seconds.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        // Not Unity: the states the controller holds (for HasState), and how long each state's clip lasts.
        public List<string> StateNames = new List<string>();
        public float StateLength = 1f;

        private string stateName = string.Empty;
        private float stateStart;

        public void Play(string stateName)
        {
            this.stateName = stateName;
            stateStart = Clock();
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            float elapsed = Clock() - stateStart;
            return new AnimatorStateInfo(stateName, StateLength > 0f ? elapsed / StateLength : 1f);
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        public bool HasState(int layerIndex, int stateID)
        {
            foreach (string name in StateNames)
            {
                if (StringToHash(name) == stateID)
                {
                    return true;
                }
            }
            return false;
        }

        // Unity hashes a state name with CRC-32.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
                }
            }
            return (int)~crc;
        }

        private static float Clock()
        {
            return Time.time;
        }
    }

    public struct AnimatorStateInfo
    {
        private string name;
        private float time;

        internal AnimatorStateInfo(string name, float normalizedTime)
        {
            this.name = name;
            time = normalizedTime;
        }

        public float normalizedTime
        {
            get { return time; }
        }

        public bool IsName(string name)
        {
            return name == this.name || name == "Base Layer." + this.name;
        }
    }
}
