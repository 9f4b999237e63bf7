using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//! Script de la capa de las notificaciones.
public class InterfazNotificacionLogroScript : MonoBehaviour {

    //! Objeto de texto para las notificaciones.
    public NotificacionLogroScript notification;

    //! Cola de ids de notificaciones.
    private Queue<string> ids;
    //! Controla cuando está ocupado mostrando una notificación.
    private static bool busy;

    /// <summary>
    /// busy is static, so Awake resets it for every instance.
    /// </summary>
    void Awake() {
        ids = new Queue<string>();
        busy = false;
    }

    void Update() {
        // Achievements wait while interaction is locked or navigation is off, so they never pop up
        // over another interface.
        if (ids.Count > 0 && !busy && !InterfacesCaminanteScript.interactionLock && NavegacionScript.navigation) {
            // busy is set before dequeuing, so only one notification runs at a time until the
            // coroutine clears it.
            busy = true;
            ShowNotification(ids.Dequeue());
        }
    }

    //! Añade a la cola la notificación.
    //! \param id el ID de la notificación.
    public void AddNotification(string id) {
        ids.Enqueue(id);
    }

    //! Borra la cola de notfificaciones.
    public void ClearNotifications() {
        ids.Clear();
    }

    //! Muestra una notificación de texto.
    //! \param id el ID de la notificación.
    private void ShowNotification(string id) {
        notification.gameObject.SetActive(true);
        StartCoroutine(ShowNotificationSub(id));
    }

    //! Muestra la notificación y la oculta con un efecto de fade out.
    //! \param id el ID de la notificación.
    private IEnumerator ShowNotificationSub(string id) {
        notification.Show(id);
        // Each notification stays on screen for 3 seconds, plus 0.6 seconds to fade out.
        yield return new WaitForSeconds(3);
        notification.Hide();
        yield return new WaitForSeconds(.6f);
        notification.gameObject.SetActive(false);
        busy = false;
    }
}
