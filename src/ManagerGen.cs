/*
 * Clones templates from the general preload container, and clones UI elements from any given
 * original. Awake registers the manager as HQ.gen and gathers the PreCreType groups under
 * HQ.loading.preloadsObject, so HQ.loading must have run its Awake first. GenPreCre finds a group
 * and then a template by name, clones it active under the given parent, and can give the clone the
 * template's name in place of Unity's '(Clone)' suffix.
 */
using UnityEngine;


public class ManagerGen : MonoBehaviour
{
    PreCreType[] preCreTypes;

    void Awake()
    {
        HQ.gen = this;

        preCreTypes = HQ.loading.preloadsObject.GetComponentsInChildren<PreCreType>();
    }

    void Start()
    {
        
    }

    void Update()
    {
       
    }

    public GameObject GenPreCre(string preCreTypeName, string preCreName, Vector3 position, Transform parent)
    {
        return GenPreCre(preCreTypeName, preCreName, position, parent, false);
    }

    public GameObject GenPreCre(string preCreTypeName, string preCreName, Vector3 position, Transform parent, bool removeCloneFromName)
    {
        GameObject preCreObject = GetPreCreatedObject(GetPreCreTypeOf(preCreTypeName), preCreName);
        GameObject newPreCreObject = (GameObject)Instantiate(preCreObject, position, preCreObject.transform.rotation);
        newPreCreObject.SetActive(true);
        // Parenting after instantiation keeps the world position passed in.
        newPreCreObject.transform.parent = parent;

        if (removeCloneFromName)
        {
            newPreCreObject.name = preCreName;
        }

        return newPreCreObject;
    }

    public GameObject GenUI(GameObject original, Vector2 anchoredPos, Transform parent)
    {
        return GenUI(original, anchoredPos, parent, false);
    }

    public GameObject GenUI(GameObject original, Vector2 anchoredPos, Transform parent, bool removeCloneFromName)
    {
        // SetParent with its default keeps the world transform, so the template's local scale and
        // rotation are copied back afterward. anchoredPosition then places the clone within the
        // parent, and the cast requires the original to have a RectTransform.
        GameObject newUIObject = (GameObject)Instantiate(original, original.transform.position, original.transform.rotation);
        newUIObject.SetActive(true);
        newUIObject.transform.SetParent(parent);
        newUIObject.transform.localScale = original.transform.localScale;
        newUIObject.transform.localRotation = original.transform.localRotation;
        RectTransform rect = newUIObject.transform as RectTransform;
        rect.anchoredPosition = anchoredPos;

        if (removeCloneFromName)
        {
            newUIObject.name = original.name;
        }

        return newUIObject;
    }

    /// <summary>
    /// Matches on the GameObject name and returns the first hit; on a miss it logs and returns
    /// null.
    /// </summary>
    GameObject GetPreCreatedObject(PreCreType preCreType, string preCreName)
    {
        for (int i = 0; i < preCreType.preCres.Length; i++)
        {
            if (preCreType.preCres[i].name == preCreName)
            {
                return preCreType.preCres[i];
            }
        }
        Debug.LogError("No " + preCreType.typeName + " found called " + preCreName);
        return null;
    }

    PreCreType GetPreCreTypeOf(string typeName)
    {
        for (int i = 0; i < preCreTypes.Length; i++)
        {
            if (preCreTypes[i].name == typeName)
            {
                return preCreTypes[i];
            }
        }
        Debug.LogError("No PreCreType found called " + typeName);
        return null;
    }
}
