/*
 * Creates visual effects by cloning template objects, which are grouped by type under the effects
 * preload container, and handles screen fades and short time freezes. Awake registers the manager
 * as HQ.effects and collects the PreCreType groups, so HQ.loading must already be set. Start
 * caches the fade template's FadeScript, and each loaded level gets a new fade camera under the
 * 'Main' object if one exists. The creation methods look up a group by name, then a template by
 * name, clone it active under a parent and return a component.
 */
using UnityEngine;

public class ManagerEffects : MonoBehaviour
{
    PreCreType[] preCreTypes;

    public GameObject tweenEffectParent;

    public Camera fadeCamera;
    public static FadeScript precreFadeScript;

    /// <summary>
    /// Sleep state: while sleeping, time scale is zero until sleepTimer runs out, and then
    /// oldTimescale is restored.
    /// </summary>
    bool sleeping = false;
    float sleepTimer;
    float oldTimescale;

    void Awake()
    {
        HQ.effects = this;

        preCreTypes = HQ.loading.preloadsEffectObjects.GetComponentsInChildren<PreCreType>();
    }

    void Start()
    {
        precreFadeScript = GetPreCreatedObject(GetPreCreTypeOf("FadeEffect"), "Fade_Normal").GetComponent<FadeScript>();
    }

    void OnLevelWasLoaded()
    {
        GameObject main = GameObject.Find("Main");
        fadeCamera = GenPreCre("FadeEffect", "Fade Camera", Vector3.zero, (main != null) ? main.transform : null).GetComponent<Camera>();
    }

    void Update()
    {
        if (sleeping)
        {
            if (sleepTimer > 0)
            {
                // Counts down with HQ.managerDefault.realDeltaTime, because while Time.timeScale
                // is zero scaled time would never move the timer.
                sleepTimer -= HQ.managerDefault.realDeltaTime;
            }
            if (sleepTimer <= 0)
            {
                sleeping = false;
                sleepTimer = 0;
                Time.timeScale = oldTimescale;
            }
        }
    }

    public void Sleep(float duration)
    {
        // Ignored while a sleep is running, so overlapping calls neither extend the freeze nor
        // overwrite the saved time scale.
        if (!sleeping)
        {
            sleeping = true;
            sleepTimer = duration;
            oldTimescale = Time.timeScale;
            Time.timeScale = 0;
        }
    }

    public Effect GenMiscEffect(string effectName, Vector3 position)
    {
        return GenWorldEffect("MiscEffect", effectName, position);
    }

    public FadeScript GenFade(FadeScript.Type fadeType, float duration, float delay_post, HQ.MathEasing.types easeType)
    {
        // Shorthand with no pre-delay and a fixed starting HSVMaterial.
        return GenFade(fadeType, duration, 0, delay_post, new HSVMaterial(0, 1, -3), easeType);
    }

    public FadeScript GenFade(FadeScript.Type fadeType, float duration, float delay_pre, float delay_post, HSVMaterial startingHSV, HQ.MathEasing.types easeType)
    {
        // The settings go to the cached template's FadeScript before the clone is made from it.
        // The clone is placed 0.15 units along world forward from the fade camera and then
        // parented to that camera.
        precreFadeScript.SetHSV(fadeType, duration, easeType, startingHSV);
        GameObject fadeObject = GenPreCre("FadeEffect", "Fade_Normal", fadeCamera.transform.position + Vector3.forward * 0.15f, fadeCamera.transform);

        FadeScript fade = fadeObject.GetComponent<FadeScript>();
        fade.gameObject.SetActive(true);
        fade.transform.parent = fadeCamera.transform;
        fade.delay_pre = delay_pre;
        fade.delay_post = delay_post;
        return fade;
    }

    public TextMesh GenTextEffect(string textEffectName, string text, Vector3 position)
    {
        // Looks up the scene object named 'Effects' on every call to use as the parent.
        GameObject textObject = GenPreCre("TextEffect", textEffectName, position, GameObject.Find("Effects").transform);
        TextMesh tMesh = textObject.GetComponent<TextMesh>();
        tMesh.text = text;
        return tMesh;
    }

    /// <summary>
    /// This requires that the raw parent for all effects is the scene object called 'Effects'
    /// </summary>
    public Effect GenWorldEffect(string worldEffectType, string worldEffectName, Vector3 position)
    {
        GameObject worldEffect = GenPreCre(worldEffectType, worldEffectName, position, GameObject.Find("Effects").transform);
        Effect worldEffectComponent = worldEffect.GetComponent<Effect>();
        if (worldEffectComponent == null)
        {
            // Only logs; the null component is still returned to the caller.
            Debug.LogError("Effect being created that does not have 'Effect' attached");
        }
            return worldEffectComponent;
    }

    GameObject GenPreCre(string preCreTypeName, string preCreName, Vector3 position, Transform parent)
    {
        GameObject preCreObject = GetPreCreatedObject(GetPreCreTypeOf(preCreTypeName), preCreName);
        // The clone keeps the template's rotation, and because parenting happens after
        // instantiation its world position is kept.
        GameObject newPreCreObject = (GameObject)Instantiate(preCreObject, position, preCreObject.transform.rotation);
        newPreCreObject.SetActive(true);
        newPreCreObject.transform.parent = parent;
        return newPreCreObject;
    }

    /// <summary>
    /// Matches on the GameObject name; on a miss it logs and returns null.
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
