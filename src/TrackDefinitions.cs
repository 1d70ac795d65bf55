using UnityEngine;
using System.Collections.Generic;
using Jboy;
using uLink;

/// <summary>
/// Definition aller möglichen Strecken-Elemente mit ihren Prefabs
/// </summary>
public class TrackDefinitions : uLink.MonoBehaviour 
{
    #region Member

    /// <summary>
    /// Feld mit TrackShapeTypes, welche nicht durch Verwandlung verbunden werden müssen
    /// zB. MediumWall und MediumWallWithAttachement
    /// </summary>
    private List<TrackShapeType[]> noShapeChangerNeeded = new List<TrackShapeType[]>() { 
        new TrackShapeType[] { 
            TrackShapeType.MediumWall,
            TrackShapeType.MediumWallWithAttachments,
        }
    };

    #endregion //member

    /// <summary>
    /// Liste aller Trigger
    /// </summary>
    public TrackButtonDefinition[] triggers {
        get
        {
            return GetComponentsInChildren<TrackButtonDefinition>();
        }
    }

    /// <summary>
    /// Liste aller Shapes
    /// </summary>
    public TrackShapeDefinition[] shapes {
        get
        {
            return GetComponentsInChildren<TrackShapeDefinition>();
        }
    }

    /// <summary>
    /// Liste aller Prefabs
    /// </summary>
    public TrackPrefabDefinition[] prefabs {
        get
        {
            return GetComponentsInChildren<TrackPrefabDefinition>();
        }
    }

    /// <summary>
    /// Liste aller Attachments
    /// </summary>
    public TrackAttachmentDefinition[] attachments {
        get
        {
            return GetComponentsInChildren<TrackAttachmentDefinition>();
        }
    }

    /// <summary>
    /// Get Trigger by type
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public TrackButtonDefinition GetTrigger(TrackButtonType type) {
        foreach (TrackButtonDefinition trigger in triggers) {
            if (trigger.type == type) {
                return trigger;
            }
        }
        throw new UnityException("Trigger not found: " + type);
    }

    /// <summary>
    /// Get Shape by type
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public TrackShapeDefinition GetShape(TrackShapeType type) {
        foreach (TrackShapeDefinition shape in shapes) {
            if (shape.type == type) {
                return shape;
            }
        }
        throw new UnityException("Shape not found: " + type);
    }

    /// <summary>
    /// get Prefab by type
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public TrackPrefabDefinition GetPrefab(TrackPrefabType type) {
        foreach (TrackPrefabDefinition prefab in prefabs) {
            if (prefab.type == type) {
                return prefab;
            }
        }
        // Like the other Get methods this throws when nothing matches; here the type is left out
        // of the message.
        throw new UnityException("Prefab not found");
    }

    /// <summary>
    /// get Attachment by type
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public TrackAttachmentDefinition GetAttachment(TrackAttachmentType type) {
        foreach (TrackAttachmentDefinition attachment in attachments) {
            if (attachment.type == type) {
                return attachment;
            }
        }
        throw new UnityException("Attachment not found " + type);
    }

    /// <summary>
    /// Gibt Verbindungselement zwischen zwei Shapes zurück
    /// </summary>
    /// <param name="currentShape"></param>
    /// <returns></returns>
    public List<TrackPrefabType> GetShapeChangerElements(TrackShapeType currentShape, TrackShapeType targetShape) 
    {

        List<TrackPrefabType> result = new List<TrackPrefabType>();

        foreach (TrackShapeType[] noChanges in noShapeChangerNeeded)
        {
            if (currentShape == noChanges[0] && targetShape == noChanges[1] || 
                currentShape == noChanges[1] && targetShape == noChanges[0]) {
                return result;
            }
        }; 

        //falls generell Shape-Changer gefunden wird, gebe diesen zurück
        TrackPrefabType directChanger = Track.definitions.GetDirectShapeChanger(currentShape, targetShape);
        if (directChanger != TrackPrefabType.None) {
            result.Add(directChanger);
            return result;
        }

        TrackPrefabType changer2 = Track.definitions.GetDirectShapeChanger(currentShape, TrackShapeType.Medium);
        TrackPrefabType changer3 = Track.definitions.GetDirectShapeChanger(TrackShapeType.Medium, targetShape);
        // no direct changer found, use medium as intermediate-shape
        if (changer2 != TrackPrefabType.None && changer3 != TrackPrefabType.None) {
            result.Add(changer2);
            result.Add(changer3);
        } 

        return result;
    }

    /// <summary>
    /// Returns direct shape transition if exists, returns TrackPrefabType.None if no such change-prefab exists
    /// </summary>
    private TrackPrefabType GetDirectShapeChanger(TrackShapeType startType, TrackShapeType endType) 
    {
        // The first prefab whose start and end shapes match wins, so duplicates further down are
        // ignored.
        foreach (TrackPrefabDefinition def in prefabs) {
            if (def.startShape == startType && def.endShape == endType) {
                return def.type;
            }
        }
        return TrackPrefabType.None;
    }
}
