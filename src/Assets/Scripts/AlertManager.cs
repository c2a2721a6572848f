/*
 * Shows a message on the AlertPanel child of the live instance; the text is kept in a static
 * field, so a ShowAlert call made before Awake is still displayed once the instance wakes.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlertManager : MonoBehaviour
{
    static AlertManager itsInstance;
    static string itsAlertString;

    void Awake()
    {
        itsInstance = this;
        if (itsAlertString != null) {
            itsInstance.SetAlertString();
        }
    }

    public static void ShowAlert(string theAlertString)
    {
        itsAlertString = theAlertString;
        itsInstance?.SetAlertString();
    }

    void SetAlertString()
    {
        Transform w_transform = transform.Find("AlertPanel");
        w_transform.Find("AlertText").GetComponent<Text>().text = itsAlertString;
        w_transform.gameObject.SetActive(true);
    }
}
