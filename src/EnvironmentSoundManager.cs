/*
 * Plays looped music and ambient sound for the current area, and swaps day and night layers as the
 * in-game clock changes. Awake groups the static config table by id into two lookup tables, one
 * for music and one for ambience, each holding SoundManager.SoundEvent objects. Callers pick an
 * area by id through SetAmbientEvents and SetMusicEvents. Each of these fades out the previous
 * id's events, fades in the new id's GLOBAL ones and resets the day/night latches. Update then
 * reads TimeScript.GetAlpha("DayObject") and, once per change to exactly 1 or exactly 0, starts
 * the DAY or NIGHT entries of the active ids and stops the other set.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Awake must run before SetAmbientEvents, SetMusicEvents or the Stop methods do any lookup,
/// because the two dictionaries are only created there.
/// </summary>
public class EnvironmentSoundManager : MonoBehaviour
{
    #region Estructuras
    /// <summary>
    /// One row of the config table. type picks the table ("mus" or "amb"), and id is the key
    /// callers pass to the Set methods. eventPath is an FMOD event path, and eventType says whether
    /// the sound plays always (GLOBAL), only by day or only by night.
    /// </summary>
    public class SceneryEvent
    {
        public string scenery;
        /// <summary>
        /// Awake compares this case-sensitively with "mus" and "amb". Any other value, including
        /// other casing, makes Awake skip the row, and a null value throws there.
        /// </summary>
        public string type;
        /// <summary>
        /// Several rows may share an id, and Awake appends them in table order to one list, so one
        /// id can mix a GLOBAL base layer with DAY and NIGHT layers. Music and ambience ids go into
        /// separate tables, so the same string could appear in both without clashing.
        /// </summary>
        public string id;
        /// <summary>
        /// A null path still registers the id but adds no event for that row, so the id can be
        /// selected and that row simply contributes nothing.
        /// </summary>
        public string eventPath;
        /// <summary>
        /// GLOBAL rows are started by the Set methods, while DAY and NIGHT rows are only started or
        /// stopped by Update when the day alpha reaches exactly 1 or 0.
        /// </summary>
        public SoundManager.SoundEvent.TYPE eventType;
    }
    #endregion

    /// <summary>
    /// Static, so every instance reads the same table, and only Awake reads it: edits made after
    /// Awake do not reach the built lists. Example: the three "amb" rows with id "Antano/Jardines"
    /// become one list holding a GLOBAL stream (AmbienteArroyos), a DAY layer (AmbienteDiaAgua) and
    /// a NIGHT layer (AmbienteNoche30S).
    /// </summary>
    [HideInInspector] public static SceneryEvent[] config = {
        // Te guste más o menos, recuerda que si no usas esto, no va a sonar la misica ni ambientes (excepto si los importantes los haces a mano)

        // Estructura -> { "rutaEscena", "tipo" (mus/amb), idEvento, pathDelEvento, fmodEventType (TYPE.GLOBAL, TYPE.DAY o TYPE.NIGHT) }

        // Menu
        new SceneryEvent{ scenery = "Menu", type = "mus",                       id = "Menu/Musica",                 eventPath = "event:/Musica/Principal",                   eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        
        // Antano - Palacio
        new SceneryEvent{ scenery = "Antano/Palacio/Exterior",           type = "mus",                       id = "Antano/Palacio/Musica",       eventPath = "event:/Musica/Palacio",                     eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Antano/Palacio/Entreplanta",        type = "amb",                       id = "Antano/Palacio/Interior",     eventPath = "event:/Ambientes/AmbienteCastilloInterior", eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Antano/Palacio/Exterior",           type = "amb",                       id = "Antano/Palacio/Exterior",     eventPath = "event:/Ambientes/AmbienteCastillo",         eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Antano/Palacio/Exterior",           type = "amb",                       id = "Antano/Palacio/Exterior",     eventPath = "event:/Ambientes/AmbienteBrisa",            eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Antano/Palacio/Exterior",           type = "amb",                       id = "Antano/Palacio/Exterior",     eventPath = "event:/Ambientes/AmbienteNocheBis",         eventType = SoundManager.SoundEvent.TYPE.NIGHT },

        // Antano - Jardines
        new SceneryEvent{ scenery = "Antano/Jardines/Exterior",          type = "mus",                       id = "Antano/Jardines/Musica",      eventPath = "event:/Musica/Jardines",                    eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Antano/Jardines/Exterior",          type = "amb",                       id = "Antano/Jardines",             eventPath = "event:/Ambientes/AmbienteArroyos",          eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Antano/Jardines/Exterior",          type = "amb",                       id = "Antano/Jardines",             eventPath = "event:/Ambientes/AmbienteDiaAgua",          eventType = SoundManager.SoundEvent.TYPE.DAY },
        new SceneryEvent{ scenery = "Antano/Jardines/Exterior",          type = "amb",                       id = "Antano/Jardines",             eventPath = "event:/Ambientes/AmbienteNoche30S",         eventType = SoundManager.SoundEvent.TYPE.NIGHT },
        new SceneryEvent{ scenery = "Antano/Jardines/Cueva",             type = "amb",                       id = "Antano/Jardines/Cueva",       eventPath = "event:/Ambientes/AmbienteArroyos",          eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Antano/Jardines/Cueva",             type = "amb",                       id = "Antano/Jardines/Cueva",       eventPath = "event:/Ambientes/AmbienteDiaAguaInterior",  eventType = SoundManager.SoundEvent.TYPE.DAY },
        new SceneryEvent{ scenery = "Antano/Jardines/Cueva",             type = "amb",                       id = "Antano/Jardines/Cueva",       eventPath = "event:/Ambientes/AmbienteNoche30SInterior", eventType = SoundManager.SoundEvent.TYPE.NIGHT },

        // Marana - Refugio de los Maestros
        new SceneryEvent{ scenery = "Marana/Entreplanta",               type = "mus",                        id = "Marana/Musica",              eventPath = "event:/Musica/RefugioMaestros",             eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Marana/Entreplanta",               type = "amb",                        id = "Marana",                     eventPath = "event:/Ambientes/AmbienteMarana",           eventType = SoundManager.SoundEvent.TYPE.GLOBAL },

        // Forestall - Fronda
        new SceneryEvent{ scenery = "Forestal/Fronda/Exterior1",   type = "mus",                        id = "Forestal/Fronda/Musica",      eventPath = "event:/Musica/Fronda",                      eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Forestal/Fronda/Exterior1",   type = "amb",                        id = "Forestal/Fronda",             eventPath = "event:/Ambientes/AmbienteFronda",           eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Forestal/Fronda/Cueva",       type = "amb",                        id = "Forestal/Fronda/Cueva",       eventPath = "event:/Ambientes/AmbienteFrondaInterior",   eventType = SoundManager.SoundEvent.TYPE.GLOBAL },

        // Carrromato
        new SceneryEvent{ scenery = "Carromato/Exterior", type = "mus", id = "Carromato/Musica", eventPath = "event:/Musica/CarromatoExterior",           eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Carromato/Exterior", type = "amb", id = "Carromato/Exterior", eventPath = "event:/Ambientes/AmbienteCarromato",           eventType = SoundManager.SoundEvent.TYPE.GLOBAL },        
        new SceneryEvent{ scenery = "Carromato/Exterior", type = "amb", id = "Carromato/Exterior", eventPath = "event:/Ambientes/AmbienteNocheBis",            eventType = SoundManager.SoundEvent.TYPE.NIGHT },
        new SceneryEvent{ scenery = "Antano/Palacio/HabitacionOcaso", type = "mus", id = "Antano/Palacio/HabitacionOcaso/Musica", eventPath = "event:/Musica/CarromatoInterior",           eventType = SoundManager.SoundEvent.TYPE.GLOBAL },

        // Guarida del miedo
        new SceneryEvent{ scenery = "GuaridaMiedo/Interior",          type = "mus", id = "GuaridaMiedo/Musica", eventPath = "event:/Musica/GuaridaMiedo",                eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "GuaridaMiedo/Interior",          type = "amb", id = "GuaridaMiedo/Interior", eventPath = "event:/Ambientes/AmbienteGuaridaMiedo",     eventType = SoundManager.SoundEvent.TYPE.GLOBAL },

        // Forestal - Palpito
        new SceneryEvent{ scenery = "Forestal/Palpito/Exterior",   type = "mus",                        id = "Forestal/Palpito/Musica",     eventPath = "event:/Musica/Palpito",                     eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Forestal/Palpito/Exterior",   type = "amb",                        id = "Forestal/Palpito",            eventPath = "event:/Ambientes/AmbientePalpito",          eventType = SoundManager.SoundEvent.TYPE.GLOBAL },

        // Forestal - Remanso
        new SceneryEvent{ scenery = "Forestal/Remanso/Exterior",   type = "mus",                        id = "Forestal/Remanso/Musica",     eventPath = "event:/Musica/Remanso",                     eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Forestal/Remanso/Exterior",   type = "amb",                        id = "Forestal/Remanso",            eventPath = "event:/Ambientes/AmbienteBrisa",            eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Forestal/Remanso/Exterior",   type = "amb",                        id = "Forestal/Remanso",            eventPath = "event:/Ambientes/AmbienteDia",              eventType = SoundManager.SoundEvent.TYPE.DAY },
        new SceneryEvent{ scenery = "Forestal/Remanso/Exterior",   type = "amb",                        id = "Forestal/Remanso",            eventPath = "event:/Ambientes/AmbienteNoche30S",         eventType = SoundManager.SoundEvent.TYPE.NIGHT },
        new SceneryEvent{ scenery = "Forestal/Remanso/Interior",   type = "amb",                        id = "Forestal/Remanso/Interior",   eventPath = "event:/Ambientes/AmbienteArroyosInterior",  eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Forestal/Remanso/Interior",   type = "amb",                        id = "Forestal/Remanso/Interior",   eventPath = "event:/Ambientes/AmbienteDiaAguaInterior",  eventType = SoundManager.SoundEvent.TYPE.DAY },
        new SceneryEvent{ scenery = "Forestal/Remanso/Interior",   type = "amb",                        id = "Forestal/Remanso/Interior",   eventPath = "event:/Ambientes/AmbienteNoche30SInterior", eventType = SoundManager.SoundEvent.TYPE.NIGHT },

        // Forestal - Lago espejado
        new SceneryEvent{ scenery = "LagoEspejado/Interior",   type = "mus",                        id = "LagoEspejado/Musica",     eventPath = "event:/Musica/Lago",                        eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "LagoEspejado/Interior",   type = "amb",                        id = "LagoEspejado/Interior",   eventPath = "event:/Ambientes/AmbienteLagoEspejado",    eventType = SoundManager.SoundEvent.TYPE.GLOBAL },

        // Rocosa - Incuria
        new SceneryEvent{ scenery = "Rocosa/Incuria/Exterior",   type = "mus",                        id = "Rocosa/Incuria/Musica",       eventPath = "event:/Musica/Incuria",                     eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Rocosa/Incuria/Exterior",   type = "amb",                        id = "Rocosa/Incuria/Exterior",     eventPath = "event:/Ambientes/AmbienteIncuria",          eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Rocosa/Incuria/Exterior",   type = "amb",                        id = "Rocosa/Incuria/Exterior",     eventPath = "event:/Ambientes/AmbienteBrisa",            eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Rocosa/Incuria/Exterior",   type = "amb",                        id = "Rocosa/Incuria/Exterior",     eventPath = "event:/Ambientes/AmbienteNocheBis",         eventType = SoundManager.SoundEvent.TYPE.NIGHT },

        // Antaño - Mirador
        new SceneryEvent{ scenery = "Antano/Mirador/Exterior",   type = "mus",                        id = "Antano/Mirador/Musica",       eventPath = "event:/Musica/Mirador",                     eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Antano/Mirador/Exterior",   type = "amb",                        id = "Antano/Mirador",              eventPath = "event:/Ambientes/AmbienteBrisa",            eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Antano/Mirador/Exterior",   type = "amb",                        id = "Antano/Mirador",              eventPath = "event:/Ambientes/AmbienteDia",              eventType = SoundManager.SoundEvent.TYPE.DAY },
        new SceneryEvent{ scenery = "Antano/Mirador/Exterior",   type = "amb",                        id = "Antano/Mirador",              eventPath = "event:/Ambientes/AmbienteNocheOtro",        eventType = SoundManager.SoundEvent.TYPE.NIGHT },
        new SceneryEvent{ scenery = "Antano/Mirador/HabitacionArajo", type = "amb",                   id = "Antano/Mirador/Interior",     eventPath = "event:/Ambientes/AmbienteDiaInterior",      eventType = SoundManager.SoundEvent.TYPE.DAY },
        new SceneryEvent{ scenery = "Antano/Mirador/HabitacionArajo", type = "amb",                   id = "Antano/Mirador/Interior",     eventPath = "event:/Ambientes/AmbienteNocheOtroInterior",eventType = SoundManager.SoundEvent.TYPE.NIGHT },

        // Antaño - Llanura
        new SceneryEvent{ scenery = "Antano/Llanura/Exterior",         type = "mus",                  id = "Antano/Llanura/Musica",       eventPath = "event:/Musica/Llanura",                     eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Antano/Llanura/Exterior",         type = "amb",                  id = "Antano/Llanura/Exterior",     eventPath = "event:/Ambientes/AmbienteLlanura",          eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Antano/Llanura/Exterior",         type = "amb",                  id = "Antano/Llanura/Exterior",     eventPath = "event:/Ambientes/AmbienteLlanuraPajaros",   eventType = SoundManager.SoundEvent.TYPE.DAY },
        new SceneryEvent{ scenery = "Antano/Llanura/CupulaExterior",   type = "amb",                  id = "Antano/Llanura/CupulaExterior",     eventPath = "event:/Ambientes/AmbienteLlanura",   eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Antano/Llanura/CupulaInterior",   type = "amb",                  id = "Antano/Llanura/CupulaInterior",     eventPath = "event:/Ambientes/AmbienteCupula",   eventType = SoundManager.SoundEvent.TYPE.GLOBAL },

        // Rocosa - Faro
        new SceneryEvent{ scenery = "Rocosa/Faro/ExteriorAbajo",   type = "mus",                        id = "Rocosa/Faro/Musica",          eventPath = "event:/Musica/Faro",                        eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Rocosa/Faro/ExteriorAbajo",   type = "amb",                        id = "Rocosa/Faro/Exterior",        eventPath = "event:/Ambientes/AmbienteBrisa",            eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Rocosa/Faro/InteriorPisoBajo",type = "amb",                        id = "Rocosa/Faro/Interior",        eventPath = "event:/Ambientes/AmbienteBrisa",            eventType = SoundManager.SoundEvent.TYPE.GLOBAL },

        // Rocosa - Observatorio
        new SceneryEvent{ scenery = "Rocosa/Observatorio/Exterior",   type = "mus",                        id = "Rocosa/Observatorio/Musica",  eventPath = "event:/Musica/Observatorio",               eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Rocosa/Observatorio/Exterior",   type = "amb",                        id = "Rocosa/Observatorio/Exterior",        eventPath = "event:/Ambientes/AmbienteObservatorioExterior",            eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Rocosa/Observatorio/Interior",   type = "amb",                        id = "Rocosa/Observatorio/Interior",        eventPath = "event:/Ambientes/AmbienteObservatorioInterior",            eventType = SoundManager.SoundEvent.TYPE.GLOBAL },

        new SceneryEvent{ scenery = "Gnodromo/Exterior",            type = "mus",                   id = "Gnodromo/Musica",             eventPath = "event:/Musica/Gnodromo",                    eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Gnodromo/Exterior",            type = "amb",                   id = "Gnodromo/Exterior",           eventPath = "event:/Ambientes/AmbienteGnodromo",         eventType = SoundManager.SoundEvent.TYPE.GLOBAL },

        // Habitada - Burgo
        new SceneryEvent{ scenery = "Habitada/Burgo/Bazar",            type = "mus",                  id = "Habitada/Burgo/Musica",      eventPath = "event:/Musica/Burgo",                       eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Habitada/Burgo/Bazar",            type = "amb",                  id = "Habitada/Burgo",             eventPath = "event:/Ambientes/AmbienteBrisa",            eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Habitada/Burgo/Bazar",            type = "amb",                  id = "Habitada/Burgo",             eventPath = "event:/Ambientes/AmbienteDia",              eventType = SoundManager.SoundEvent.TYPE.DAY },
        new SceneryEvent{ scenery = "Habitada/Burgo/Bazar",            type = "amb",                  id = "Habitada/Burgo",             eventPath = "event:/Ambientes/AmbienteBurgoExterior", eventType = SoundManager.SoundEvent.TYPE.DAY },
        new SceneryEvent{ scenery = "Habitada/Burgo/Bazar",            type = "amb",                  id = "Habitada/Burgo",             eventPath = "event:/Ambientes/AmbienteNocheOtro",        eventType = SoundManager.SoundEvent.TYPE.NIGHT },
        new SceneryEvent{ scenery = "Habitada/Burgo/Anticuario",       type = "amb",                  id = "Habitada/Burgo/Interior",    eventPath = "event:/Ambientes/AmbienteDiaInterior",      eventType = SoundManager.SoundEvent.TYPE.DAY },
        new SceneryEvent{ scenery = "Habitada/Burgo/Anticuario",       type = "amb",                  id = "Habitada/Burgo/Interior",    eventPath = "event:/Ambientes/AmbienteBurgoInterior",    eventType = SoundManager.SoundEvent.TYPE.DAY },
        new SceneryEvent{ scenery = "Habitada/Burgo/Anticuario",       type = "amb",                  id = "Habitada/Burgo/Interior",    eventPath = "event:/Ambientes/AmbienteNocheOtroInterior",eventType = SoundManager.SoundEvent.TYPE.NIGHT },

        // Habitada - Tribunal
        new SceneryEvent{ scenery = "Habitada/Tribunal/Exterior",      type = "mus",                  id = "Habitada/Tribunal/Musica",   eventPath = "event:/Musica/Tribunal",                    eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Habitada/Tribunal/Exterior",      type = "amb",                  id = "Habitada/Tribunal/Exterior",  eventPath = "event:/Ambientes/AmbienteBrisa",            eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Habitada/Tribunal/Exterior",      type = "amb",                  id = "Habitada/Tribunal/Exterior",  eventPath = "event:/Ambientes/AmbienteDia",              eventType = SoundManager.SoundEvent.TYPE.DAY },
        new SceneryEvent{ scenery = "Habitada/Tribunal/Exterior",      type = "amb",                  id = "Habitada/Tribunal/Exterior",  eventPath = "event:/Ambientes/AmbienteNocheOtro",        eventType = SoundManager.SoundEvent.TYPE.NIGHT },
        new SceneryEvent{ scenery = "Habitada/Tribunal/Interior",      type = "amb",                  id = "Habitada/Tribunal/Interior",    eventPath = "event:/Ambientes/AmbienteDiaInterior",      eventType = SoundManager.SoundEvent.TYPE.DAY },
        new SceneryEvent{ scenery = "Habitada/Tribunal/Interior",      type = "amb",                  id = "Habitada/Tribunal/Interior",    eventPath = "event:/Ambientes/AmbienteNocheOtroInterior",eventType = SoundManager.SoundEvent.TYPE.NIGHT },

        // Habitada - Anfiteatro
        new SceneryEvent{ scenery = "Habitada/Anfiteatro/Exterior",    type = "mus",                  id = "Habitada/Anfiteatro/Musica", eventPath = "event:/Musica/Anfiteatro",                  eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Habitada/Anfiteatro/Exterior",    type = "amb",                  id = "Habitada/Anfiteatro/Exterior",  eventPath = "event:/Ambientes/AmbienteBrisa",          eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Habitada/Anfiteatro/Exterior",    type = "amb",                  id = "Habitada/Anfiteatro/Exterior",  eventPath = "event:/Ambientes/AmbienteDia",            eventType = SoundManager.SoundEvent.TYPE.DAY },
        new SceneryEvent{ scenery = "Habitada/Anfiteatro/Exterior",    type = "amb",                  id = "Habitada/Anfiteatro/Exterior",  eventPath = "event:/Ambientes/AmbienteNocheOtro",      eventType = SoundManager.SoundEvent.TYPE.NIGHT },
        new SceneryEvent{ scenery = "Habitada/Anfiteatro/Interior",    type = "amb",                  id = "Habitada/Anfiteatro/Interior",  eventPath = "event:/Ambientes/AmbienteDiaInterior",    eventType = SoundManager.SoundEvent.TYPE.DAY },
        new SceneryEvent{ scenery = "Habitada/Anfiteatro/Interior",    type = "amb",                  id = "Habitada/Anfiteatro/Interior",  eventPath = "event:/Ambientes/AmbienteNocheOtroInterior",eventType = SoundManager.SoundEvent.TYPE.NIGHT },

        // Desertica - Oasis
        new SceneryEvent{ scenery = "Desertica/Oasis/Exterior",  type = "mus",                  id = "Desertica/Oasis/Musica",       eventPath = "event:/Musica/Oasis",                   eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Desertica/Oasis/Exterior",  type = "amb",                  id = "Desertica/Oasis/Exterior",             eventPath = "event:/Ambientes/AmbienteOasisExterior",           eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Desertica/Oasis/MinisterioOrd",  type = "amb",                  id = "Desertica/Oasis/Interior",             eventPath = "event:/Ambientes/AmbienteOasisInterior",           eventType = SoundManager.SoundEvent.TYPE.GLOBAL },

        // Nevada - Tundra
        new SceneryEvent{ scenery = "Nevada/Tundra/Exterior",  type = "mus",                  id = "Nevada/Tundra/Musica",       eventPath = "event:/Musica/Tundra",                    eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Nevada/Tundra/Exterior",  type = "amb",                  id = "Nevada/Tundra/Exterior",      eventPath = "event:/Ambientes/AmbienteTundraExterior",   eventType = SoundManager.SoundEvent.TYPE.GLOBAL },

        // Nevada - ZonaQue
        new SceneryEvent{ scenery = "Nevada/ZonaQue/Exterior",  type = "mus",                  id = "Nevada/ZonaQue/Musica",      eventPath = "event:/Musica/ZonaQue",                     eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Nevada/ZonaQue/Exterior",  type = "amb",                  id = "Nevada/ZonaQue/Exterior",     eventPath = "event:/Ambientes/AmbienteZonaQueExterior",  eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Nevada/AbismoInsondable",  type = "amb",                  id = "Nevada/AbismoInsondable",             eventPath = "event:/Ambientes/AmbienteZonaQueInterior",  eventType = SoundManager.SoundEvent.TYPE.GLOBAL },

        // Nevada - Laberinto
        new SceneryEvent{ scenery = "Nevada/Laberinto",  type = "mus",                  id = "Nevada/Laberinto/Musica",    eventPath = "event:/Musica/Laberinto",                   eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
        new SceneryEvent{ scenery = "Nevada/Laberinto",  type = "amb",                  id = "Nevada/Laberinto",            eventPath = "event:/Ambientes/AmbienteLaberinto",        eventType = SoundManager.SoundEvent.TYPE.GLOBAL },
    };

    /// <summary>
    /// Id of the ambience currently selected, as a key of ambients. Null means none, and Update
    /// then leaves ambience alone. It is public, but a value that is not a key of ambients makes
    /// the next Update throw on the lookup.
    /// </summary>
    [HideInInspector] public string currentAmbient;
    /// <summary>
    /// Id of the music currently selected, as a key of music, with the same null and key rules as
    /// currentAmbient.
    /// </summary>
    [HideInInspector] public string currentMusic;

    /// <summary>
    /// Built once in Awake from the "amb" rows; maps each id to its events in table order. The same
    /// SoundEvent objects are passed to StartEvent and StopEvent on every switch, so each id keeps
    /// exactly one object per row.
    /// </summary>
    private Dictionary<string, List<SoundManager.SoundEvent>> ambients;
    /// <summary>
    /// Built from the "mus" rows. In the current table every "mus" row is GLOBAL, so each music
    /// list holds a single GLOBAL event, and the day/night pass in Update finds nothing in it to
    /// start or stop.
    /// </summary>
    private Dictionary<string, List<SoundManager.SoundEvent>> music;

    /// <summary>
    /// Latches that make Update act once per transition instead of every frame: diaOn/nocheOn for
    /// ambience and musicaDiaOn/musicaNocheOn for music. Update never leaves both of a pair true,
    /// and the Set methods clear both so the next Update reapplies the right layer for the new id.
    /// </summary>
    bool diaOn, nocheOn, musicaDiaOn, musicaNocheOn;

    /// <summary>
    /// Resets state and builds both lookup tables; anything already held in the dictionaries is
    /// replaced by fresh ones.
    /// </summary>
    private void Awake()
    {
        // Empezamos sin evento
        currentAmbient = null;
        currentMusic = null;

        // Estructuras de datos
        ambients = new Dictionary<string, List<SoundManager.SoundEvent>>();
        music = new Dictionary<string, List<SoundManager.SoundEvent>>();

        diaOn = nocheOn = false;
        musicaDiaOn = musicaNocheOn = false;

        // One pass over the table that sorts rows by type and groups them by id, keeping table
        // order inside each list.
        foreach(SceneryEvent ev in config)
        {
            // Musica
            if(ev.type.Equals("mus"))
            {
                // The first row of an id creates its list, and later rows with the same id append
                // to it instead of replacing it.
                if(!music.ContainsKey(ev.id))
                {
                    music.Add(ev.id, new List<SoundManager.SoundEvent>());
                }

                if (ev.eventPath != null)
                {
                    // The event is built with the row's id, the same string Update later passes to
                    // SoundManager.ClearEvents for this group.
                    music[ev.id].Add(new SoundManager.SoundEvent(ev.id, ev.eventPath, ev.eventType, 1f));
                }
            }
            else if(ev.type.Equals("amb"))
            {
                // Same grouping as the music branch, into the ambience table.
                if(!ambients.ContainsKey(ev.id))
                {
                    ambients.Add(ev.id, new List<SoundManager.SoundEvent>());
                }

                if (ev.eventPath != null)
                {
                    // As with music, the event carries the row's id and type, so Update can filter
                    // it by DAY or NIGHT.
                    ambients[ev.id].Add(new SoundManager.SoundEvent(ev.id, ev.eventPath, ev.eventType, 1f));
                }
            }
        }
    }

    /// <summary>
    /// Polls the day alpha every frame and acts only on exact values: 1 counts as day and 0 as
    /// night. Any value in between leaves the current layers as they are. Ambience and music use
    /// the same two-branch pattern with separate latches, so either one can switch without the
    /// other.
    /// </summary>
    private void Update()
    {
        // With nothing selected there is no lookup, which keeps ambients from being read with a
        // null key.
        if (currentAmbient != null)
        {
            // De día
            if(TimeScript.GetAlpha("DayObject")==1 && !diaOn)
            {
                // Encender día y apagar noche
                diaOn = true;
                // Setting both latches here means a second frame at alpha 1 skips this branch,
                // while a later drop to 0 can still enter the night branch.
                nocheOn = false;

                // DAY and NIGHT entries under this id are cleared in SoundManager before the fade
                // loop. GLOBAL is never passed to ClearEvents here, and the loop below never
                // starts or stops it.
                SoundManager.ClearEvents(currentAmbient, SoundManager.SoundEvent.TYPE.DAY);
                SoundManager.ClearEvents(currentAmbient, SoundManager.SoundEvent.TYPE.NIGHT);

                // Example for id "Antano/Mirador" at alpha 1: AmbienteBrisa (GLOBAL) is skipped,
                // AmbienteDia (DAY) fades in and AmbienteNocheOtro (NIGHT) fades out.
                foreach (SoundManager.SoundEvent ae in ambients[currentAmbient])
                {
                    if (ae.type.Equals(SoundManager.SoundEvent.TYPE.DAY))
                    {
                        // Si es de día, activamos
                        SoundManager.StartEvent(ae, SoundManager.SoundEvent.MODE.FADE);
                    }
                    else if(ae.type.Equals(SoundManager.SoundEvent.TYPE.NIGHT))
                    {
                        // Si es de noche, desactivamos
                        SoundManager.StopEvent(ae, SoundManager.SoundEvent.MODE.FADE);
                    }
                }
            }
            else if(TimeScript.GetAlpha("DayObject") == 0 && !nocheOn)    // De noche
            {
                // Encender noche y apagar dia
                diaOn = false;
                // Mirror of the day branch. The night latch set here blocks repeats until the
                // alpha returns to exactly 1.
                nocheOn = true;

                SoundManager.ClearEvents(currentAmbient, SoundManager.SoundEvent.TYPE.DAY);
                // Same clearing as in the day branch, done before the loop so both period types
                // start from SoundManager's cleared state.
                SoundManager.ClearEvents(currentAmbient, SoundManager.SoundEvent.TYPE.NIGHT);

                // Example for "Antano/Jardines" at alpha 0: AmbienteDiaAgua fades out,
                // AmbienteNoche30S fades in, and AmbienteArroyos is left alone.
                foreach (SoundManager.SoundEvent ae in ambients[currentAmbient])
                {
                    if (ae.type.Equals(SoundManager.SoundEvent.TYPE.DAY))
                    {
                        // Si es de día, desactivamos
                        SoundManager.StopEvent(ae, SoundManager.SoundEvent.MODE.FADE);
                    }
                    else if (ae.type.Equals(SoundManager.SoundEvent.TYPE.NIGHT))
                    {
                        // Si es de noche, activamos
                        SoundManager.StartEvent(ae, SoundManager.SoundEvent.MODE.FADE);
                    }
                }
            }
        }

        // Same pattern for music with its own latches, so a music switch does not retrigger the
        // ambience layers and an ambience switch does not retrigger the music.
        if(currentMusic!=null)
        {
            // De día
            if (TimeScript.GetAlpha("DayObject") == 1 && !musicaDiaOn)
            {
                // Encender día y apagar noche
                musicaDiaOn = true;
                // Same latch rule as for ambience: it fires once on reaching 1 and again only
                // after the alpha has been exactly 0.
                musicaNocheOn = false;

                SoundManager.ClearEvents(currentMusic, SoundManager.SoundEvent.TYPE.DAY);
                SoundManager.ClearEvents(currentMusic, SoundManager.SoundEvent.TYPE.NIGHT);

                // With the current table this loop only meets GLOBAL entries, so it starts and
                // stops nothing. It takes effect only for music rows marked DAY or NIGHT.
                foreach (SoundManager.SoundEvent me in music[currentMusic])
                {
                    if (me.type.Equals(SoundManager.SoundEvent.TYPE.DAY))
                    {
                        // Si es de día, activamos
                        SoundManager.StartEvent(me, SoundManager.SoundEvent.MODE.FADE);
                    }
                    else if (me.type.Equals(SoundManager.SoundEvent.TYPE.NIGHT))
                    {
                        // Si es de noche, desactivamos
                        SoundManager.StopEvent(me, SoundManager.SoundEvent.MODE.FADE);
                    }
                }
            }
            else if (TimeScript.GetAlpha("DayObject") == 0 && !musicaNocheOn)    // De noche
            {
                // Encender noche y apagar dia
                musicaDiaOn = false;
                // Night latch for music; it stays set until the alpha is exactly 1 again or a new
                // music id is chosen.
                musicaNocheOn = true;

                SoundManager.ClearEvents(currentMusic, SoundManager.SoundEvent.TYPE.DAY);
                SoundManager.ClearEvents(currentMusic, SoundManager.SoundEvent.TYPE.NIGHT);

                // Fades night music rows in and day music rows out; GLOBAL music is not touched.
                foreach (SoundManager.SoundEvent me in music[currentMusic])
                {
                    if (me.type.Equals(SoundManager.SoundEvent.TYPE.DAY))
                    {
                        // Si es de día, desactivamos
                        SoundManager.StopEvent(me, SoundManager.SoundEvent.MODE.FADE);
                    }
                    else if (me.type.Equals(SoundManager.SoundEvent.TYPE.NIGHT))
                    {
                        // Si es de noche, activamos
                        SoundManager.StartEvent(me, SoundManager.SoundEvent.MODE.FADE);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Switches ambience to soundScenery, which is looked up among config ids, not config scenery
    /// values. It must be non-null and a key of ambients, or the Equals call or the dictionary
    /// lookup throws.
    /// </summary>
    public void SetAmbientEvents(string soundScenery)
    {
        // Solo cambiamos si la escena es distinta
        if(!soundScenery.Equals(currentAmbient))
        {
            // Si hay evento antiguo, stopeamos sus cosas
            StopAllAmbientEvents();

            // Condiciones especiales
            if (TimeScript.respiracionFinal && !TimeScript.doingMemento && !Settings.scenery.StartsWith("Marana")) //La excepcion de Marana es para que las rocas de la alucinacion tengan sonido.
            {
                // Returning here leaves currentAmbient null, so Update applies no day or night
                // layer until a later call gets past the check. Note that the check reads
                // Settings.scenery, not the soundScenery argument.
                return;
            }

            // Creamos los nuevos y los start
            foreach (SoundManager.SoundEvent ambEvent in ambients[soundScenery])
            {
                // Only GLOBAL rows start here; DAY and NIGHT rows wait for the next Update, which
                // picks them by the current alpha.
                if(ambEvent.type.Equals(SoundManager.SoundEvent.TYPE.GLOBAL))
                {
                    SoundManager.StartEvent(ambEvent, SoundManager.SoundEvent.MODE.FADE);
                }
            }

            // Clearing both latches makes the next Update run the branch that matches the current
            // alpha, even if the previous id had already latched the same period. Example:
            // switching from "Antano/Jardines" to "Forestal/Remanso" in daytime starts
            // AmbienteBrisa here, then AmbienteDia on the next frame at alpha 1.
            diaOn = false;
            nocheOn = false;

            // Set only on the path that got past the check, so a blocked switch leaves no active
            // id.
            currentAmbient = soundScenery;
        }
    }

    /// <summary>
    /// Same flow as SetAmbientEvents, applied to the music table. Its blocking check uses
    /// TimeScript.musicaFinal only, without the doingMemento condition used for ambience.
    /// musicScenery must be non-null and a key of music.
    /// </summary>
    public void SetMusicEvents(string musicScenery)
    {
        // Solo cambiamos si el evento es distinto
        if (!musicScenery.Equals(currentMusic))
        {
            // Si hay evento de musica, quitamos
            StopAllMusicEvents();

            // Condiciones especiales
            if (TimeScript.musicaFinal && !Settings.scenery.StartsWith("Marana")) //La excepcion de Marana es para que las rocas de la alucinacion tengan sonido.
            {
                // The old music has already been stopped and currentMusic is null, so nothing
                // plays until a later call gets past the check.
                return;
            }

            // Creamos los nuevos y los start
            foreach (SoundManager.SoundEvent musEvent in music[musicScenery])
            {
                // Only GLOBAL music rows start here, which with the current table is each music
                // row.
                if (musEvent.type.Equals(SoundManager.SoundEvent.TYPE.GLOBAL))
                {
                    SoundManager.StartEvent(musEvent, SoundManager.SoundEvent.MODE.FADE);
                }
            }

            // Reset so the next Update applies any DAY or NIGHT music rows for the new id.
            musicaDiaOn = false;
            musicaNocheOn = false;

            // Recorded last, so the stored id always matches the events just started.
            currentMusic = musicScenery;
        }
    }

    /// <summary>
    /// Fades out every event of the active ambience id, GLOBAL, DAY and NIGHT alike, whether or not
    /// Update had started it, then clears currentAmbient. A second call finds currentAmbient null
    /// and does nothing. The day/night latches are left as they are; SetAmbientEvents resets them
    /// when it starts a new id.
    /// </summary>
    public void StopAllAmbientEvents()
    {
        if(currentAmbient!=null)
        {
            foreach (SoundManager.SoundEvent ae in ambients[currentAmbient])
            {
                SoundManager.StopEvent(ae, SoundManager.SoundEvent.MODE.FADE);
            }
            // Nulling the id stops Update from touching these events and lets SetAmbientEvents
            // accept any id next time, including this one.
            currentAmbient = null;
        }
    }

    /// <summary>
    /// Music counterpart of StopAllAmbientEvents, with the same rules: every event of the active id
    /// fades out, and the id is cleared while the latches stay as they are.
    /// </summary>
    public void StopAllMusicEvents()
    {
        if (currentMusic != null)
        {
            foreach (SoundManager.SoundEvent me in music[currentMusic])
            {
                SoundManager.StopEvent(me, SoundManager.SoundEvent.MODE.FADE);
            }
            // Cleared so Update skips music and the next SetMusicEvents call is never treated as a
            // repeat of this id.
            currentMusic = null;
        }
    }
}
