/*
 * Plain serializable containers for saved data. The root keeps profiles by name plus the current
 * profile key. Each Profile holds settings, named GameState saves and an autosave, and each
 * GameState is a snapshot of a game run. The nested Vector3 class shadows UnityEngine.Vector3
 * inside this class, so Unity's type is written fully qualified here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SerializableSettings {
    
    [Serializable]
    public class Profile {
        public string name, lang;
        public int controller;
        public float volFX, volMusic, volAmbient, darkness;
        public Dictionary<string, GameState> gameStore;
        public GameState autosaved;
        public List<string> textRefs, achievements;
        public List<Text> dialogs, texts;
        public Dictionary<string, List<string>> achievementProgress;
    }
    
    [Serializable]
    public class GameState {
        public string id;
        public float seconds;
        public Vector3 caminantePosition;
        public bool meditation, memento, mementoMori;
        public Dictionary<string, int> essences;
        public Dictionary<string, string> formulas;
        public List<string> forgedObjects, inventoryObjects;
        public Dictionary<string, int> vaultObjects;
        public List<DroppedObject> droppedObjects;
        public string scenery;
        public Dictionary<string, ObjetoEstado> sceneryObjects;
        public Dictionary<string, PersonajeEstado> characters;
        public Dictionary<string, EsenciaEstado> essenceObjects;
        public List<string> textRefs;
        public List<string> achievements;
        public List<Text> dialogs, texts;
        public Dictionary<string, List<string>> achievementProgress;
    }
    
    [Serializable]
    public class Text {
        public string objectName, descId, scenery, textId;
        /// <summary>
        /// Colour is stored as three floats in the nested Vector3. It takes no part in Equals or
        /// GetHashCode.
        /// </summary>
        public Vector3 color;
        
        /// <summary>
        /// Returns false for null or a different type and compares fields with string.Equals,
        /// so a null field matches only another null field.
        /// </summary>
        public override bool Equals(object obj) {
            Text dialog = obj as Text;
            if (dialog == null) return false;
            return 
                string.Equals(objectName, dialog.objectName) &&
                string.Equals(descId, dialog.descId) &&
                string.Equals(scenery, dialog.scenery) &&
                string.Equals(textId, dialog.textId);
        }

        /// <summary>
        /// XOR of the four field hashes with null treated as "". Equal objects therefore always
        /// hash equally; a null and an empty field hash the same but are not equal, which is
        /// allowed.
        /// </summary>
        public override int GetHashCode() {
            return (objectName ?? "").GetHashCode() ^ (descId ?? "").GetHashCode() ^
                (scenery ?? "").GetHashCode() ^ (textId ?? "").GetHashCode();
        }
    }

    /// <summary>
    /// Copy of a Unity vector with public fields for serialization. It converts in both directions
    /// through the constructor and ToUnityVector3.
    /// </summary>
    [Serializable]
    public class Vector3 {
        public float x, y, z;
        
        public Vector3(UnityEngine.Vector3 v) {
            x = v.x;
            y = v.y;
            z = v.z;
        }
        
        public UnityEngine.Vector3 ToUnityVector3() {
            return new UnityEngine.Vector3(x, y, z);
        }
    }
    
    [Serializable]
    public class DroppedObject {
        public string objectName;
        public Vector3 position;
        public string scenery;
        public bool forged;
        
        public DroppedObject(
            string objectName,
            UnityEngine.Vector3 position,
            string scenery,
            bool forged
        ) {
            this.objectName = objectName;
            // The Unity position is copied into the nested serializable Vector3.
            this.position = new Vector3(position);
            this.scenery = scenery;
            this.forged = forged;
        }
    }

    public string currentProfile;
    public Dictionary<string, Profile> profiles;
}
