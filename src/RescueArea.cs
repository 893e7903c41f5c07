/*
 * Rescue zone that, when activated, places one randomly chosen character at a random spot on the
 * ground inside its capsule, and hides every character when deactivated.
 */
using System.Collections.Generic;
using UnityEngine;

public class RescueArea : MissionArea
{
    [SerializeField]
    private List<GameObject> _characters;

    public override void Activate()
    {
        base.Activate();
        // Needs a non-empty list; Random.Range(0, Count) then covers every character.
        GameObject character = _characters[Random.Range(0, _characters.Count)];
        character.transform.position = RandomPlace();
        character.SetActive(true);
    }

    public override void Deactivate()
    {
        base.Deactivate();
        foreach (var character in _characters)
        {
            character.SetActive(false);
        }
    }

    private Vector3 RandomPlace()
    {
        var collider = GetComponent<CapsuleCollider>();
       
        var randomCircle = Random.insideUnitCircle * collider.radius; 
        var colliderCenter = new Vector2(collider.center.x + collider.transform.position.x, collider.center.z + collider.transform.position.z);
        RaycastHit hit = new RaycastHit();
        // The ray is cast straight down from height 10000 at a random point within the capsule
        // radius on the XZ plane, and the first hit outside the masked layers becomes the
        // position.
        Ray ray = new Ray(new Vector3(colliderCenter.x + randomCircle.x, 10000, colliderCenter.y + randomCircle.y), -Vector3.up);
        if (Physics.Raycast(ray, out hit, Mathf.Infinity, CollisionMask))
        {
            return hit.point;
        }

        // With no hit, the capsule's world-space center is used.
        return collider.transform.TransformPoint(collider.center);
    }
}
