// Stand-ins for the camera image effects (SSAO, Amplify Motion, Amplify Color, noise): components
// that are switched on and off; nothing is rendered.
using UnityEngine;

public class SSAOEffect : MonoBehaviour { }

public class AmplifyMotionEffect : MonoBehaviour { }

public class AmplifyColorEffect : MonoBehaviour { }

public class NoiseEffect : MonoBehaviour { }
