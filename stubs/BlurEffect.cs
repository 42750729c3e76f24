// Stand-in for the camera's blur image effect, which is a renderer's part: there is no renderer
// here, so it blurs nothing. Turning it on or off only sets enabled.
using UnityEngine;

public class BlurEffect : MonoBehaviour
{
}
