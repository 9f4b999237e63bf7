using System.Collections;
using UnityEngine;

//! Script de la capa de las notificaciones.
public class InterfazNotificacionesScript : MonoBehaviour {

    //! Objeto de texto para las notificaciones.
    public NotificacionTextoScript textNotification;

    //! Muestra una notificación de texto.
    //! \param textId el ID del texto.
    //! \param width el ancho del fondo del texto.
    //! \param height la altura de l fondo del texto.
    public void ShowTextNotification(string textId, int width, int height) {
        textNotification.gameObject.SetActive(true);
        textNotification.Show(textId, width, height);
    }

    //! Oculta una notificación de texto.
    //! \param textId el ID del texto.
    public void HideTextNotification(string textId) {
        StartCoroutine(HideTextNotificationSub(textId));
    }

    //! Oculta la notificación con un efecto de fade out.
    //! \param textId el ID de la notificación a cerrar.
    private IEnumerator HideTextNotificationSub(string textId) {
        // Waits for the 0.6-second hide fade before deactivating the notification.
        textNotification.Hide();
        yield return new WaitForSeconds(.6f);
        textNotification.gameObject.SetActive(false);
        // After hiding, a still-active astral or invisible state puts its notice back up, unless
        // the notice just hidden was that same one. Astral takes priority.
        if (
            !textId.Equals("text:/OPCIONES_ESPECTRO")
            &&
            CaminanteObjetosScript.planoAstral
        ) {
            ShowTextNotification("text:/OPCIONES_ESPECTRO", 78, 12);
        }
        else if (
            !textId.Equals("text:/OPCIONES_INVISIBLE")
            &&
            CaminanteObjetosScript.invisible
        ) {
            ShowTextNotification("text:/OPCIONES_INVISIBLE", 100, 12);
        }
    }
}
