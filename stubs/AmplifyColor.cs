// Stand-in for Amplify Color (Amplify Creations' colour-grading camera effect). Not Amplify Color: the component keeps
// its LUT settings; nothing is graded or drawn.
using UnityEngine;

public class AmplifyColorBase : MonoBehaviour
{
    public Texture LutTexture;
}

public class AmplifyColorEffect : AmplifyColorBase { }
