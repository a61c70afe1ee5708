// Stands in for the GAF plug-in's public object components: the objects managers that a clip
// requires, and the component on each animated object's GameObject.
using UnityEngine;

namespace GAF.Objects
{
    public class GAFObjectsManager : MonoBehaviour
    {
    }

    public class GAFBakedObjectsManager : MonoBehaviour
    {
    }

    public class GAFObject : MonoBehaviour
    {
        // The Transform that shows this object.
        public Transform gafTransform
        {
            get { return transform; }
        }
    }
}
