// Stand-in for the Unity engine (UnityEngine.ParticleSystem): not the engine; no particles are
// made or drawn, the system only keeps whether it plays and the values written to it.
namespace UnityEngine {
    public class ParticleSystem : Component {
        private bool _isPlaying;
        private float _startSpeed = 5f;
        private MinMaxCurve _rate;

        public bool isPlaying { get { return _isPlaying; } }

        public float startSpeed {
            get { return _startSpeed; }
            set { _startSpeed = value; }
        }

        // a view of this system: writes to it reach the system
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public void Play() {
            _isPlaying = true;
        }

        public void Stop() {
            _isPlaying = false;
        }

        public void Emit(int count) {
        }

        public struct EmissionModule {
            private ParticleSystem _system;

            internal EmissionModule(ParticleSystem system) {
                _system = system;
            }

            public MinMaxCurve rate {
                get { return _system._rate; }
                set { _system._rate = value; }
            }
        }

        public struct MinMaxCurve {
            private float _constantMin;
            private float _constantMax;

            public float constantMin {
                get { return _constantMin; }
                set { _constantMin = value; }
            }

            public float constantMax {
                get { return _constantMax; }
                set { _constantMax = value; }
            }
        }
    }
}
