/*
 * Decides how the local player's trigger contact with an obstacle counts: a hit from the side,
 * from below, from the front, or nothing. Each check returns as soon as it reaches a result. Only
 * the owning player with a CapsuleCollider is handled, and the results go to PlayerController's
 * collision methods together with this obstacle's settings and tag.
 */
using System.Collections;
using InfiniteRunner.Game;
using InfiniteRunner.Player;
using UnityEngine;

namespace InfiniteRunner.InfiniteObjects
{
    [RequireComponent(typeof(Collider))]
    public class ObstacleObject : CollidableObject
    {
        //Collision
        [SerializeField] private bool isFullCollision;
        [SerializeField] private bool skipTopCollision;
        public GameOverType gameOverType;

        public virtual void OnTriggerEnter(Collider other)
        {
            PlayerController pc = null;
            if (other.gameObject.layer == _Cn.layer_Player)
                pc = other.GetComponent<PlayerController>();

            if (pc == null || !pc.IsOwner)
                return;

            CapsuleCollider playerCollider = other as CapsuleCollider;
            if (playerCollider == null)
                return;

            // A non-zero difference means the player is changing lanes toward
            // NextHorizontalPosition.
            float xStrafe = pc.NextHorizontalPosition - pc.transform.position.x;

            if (xStrafe != 0f)
            {
                RaycastHit hit;
                Vector3 dir = Vector3.right * (xStrafe > 0 ? 1 : -1);
                // The capsule starts two radii back against the strafe direction and sweeps
                // across, to find an obstacle beside the player.
                Vector3 pos = other.transform.position + Vector3.up * (playerCollider.radius + 0.04f) - dir * playerCollider.radius * 2;
                Vector3 height = pos + Vector3.up * (playerCollider.height - playerCollider.radius - 0.08f);

                if (Physics.CapsuleCast(pos, height, playerCollider.radius, dir, out hit, playerCollider.radius * 2 + 0.1f, _Cn.layer_Obstacle_ForRaycast))
                {
                    // Any side hit ends the check, but a hit on a Halfpipe-tagged object does not
                    // count as a side collision.
                    if (!hit.transform.CompareTag("Halfpipe"))
                    {
                        pc.ObstacleCollisionFromSide(xStrafe);
                    }
                    return;
                }
            }

            if (skipTopCollision)
            {
                // Skipping the top check reports a front collision at z 0 straight away.
                pc.ObstacleCollision(this, isFullCollision, 0, gameOverType, tag);
                return;
            }

            BoxCollider boxCollider = thisCollider as BoxCollider;
            // Non-box colliders never cause a collision here; a Ramp only plays its sound.
            if (boxCollider == null)
            {
                if (CompareTag("Ramp"))
                {
                    AudioManager.instance.PlaySoundEffect(SoundEffects.RampUp);
                }
                return;
            }

            // While jumping or sliding, an upward ray that reaches this obstacle counts as a hit
            // from below.
            if (pc.JumpDeltaY > 0 || pc.IsSliding || pc.IsSlideEnding)
            {
                if (PlayerCollisionCheckRaycast(other.transform.position, other.transform.up, playerCollider.height, true))
                {
                    pc.ObstacleCollisionFromBelow(other.ClosestPointOnBounds(thisTransform.position));
                    return;
                }
            }

            // The capsule starts 10 units behind the player and sweeps forward 10.01 units through
            // the player's position.
            Vector3 cPos = other.transform.position + Vector3.up * (playerCollider.radius + 0.1f) - Vector3.forward * 10;
            Vector3 cHeight = cPos + Vector3.up * (playerCollider.height - playerCollider.radius - 0.2f);
            RaycastHit[] hits = Physics.CapsuleCastAll(cPos, cHeight, playerCollider.radius, Vector3.forward, 10.01f, _Cn.layer_Obstacle_ForRaycast);

            if (hits.Length > 0)
            {
                foreach (var hit in hits)
                {
                    Vector3 pointInPlane = hit.point;
                    pointInPlane.y = other.transform.position.y;
                    // A hit counts only if its point, moved to the player's height, lies within
                    // one radius of the player's centre and was not already overlapped at the
                    // start (distance 0).
                    if ((other.transform.position - pointInPlane).magnitude < playerCollider.radius && hit.distance > 0)
                    {
                        pc.ObstacleCollision(this, isFullCollision, hit.point.z, gameOverType, tag);
                        return;
                    }
                }
                // Otherwise vertical rays up and down through the player's body that touch any
                // obstacle report a collision two radii behind.
                if (PlayerCollisionCheckRaycast(other.transform.position + other.transform.up * 0.1f, other.transform.up, playerCollider.height - 0.2f, false)
                || PlayerCollisionCheckRaycast(other.transform.position + other.transform.up * (playerCollider.height - 0.1f), -other.transform.up, playerCollider.height - 0.2f, false))
                {
                    pc.ObstacleCollision(this, isFullCollision, playerCollider.radius * 2f * -1, gameOverType, tag);
                    return;
                }
            }
        }

        /// <summary>
        /// Waits waitTime seconds, then re-activates this GameObject.
        /// </summary>
        public IEnumerator Reactivate(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            gameObject.SetActive(true);
        }

        private bool PlayerCollisionCheckRaycast(Vector3 origin, Vector3 dir, float maxDist, bool checkOnlyThisObstacle)
        {
            RaycastHit hit;
            // Physics.Raycast returns the nearest hit, so when only this obstacle counts, another
            // obstacle in front makes the check fail.
            if (Physics.Raycast(origin, dir, out hit, maxDist, _Cn.layer_Obstacle_ForRaycast))
            {
                if (checkOnlyThisObstacle)
                {
                    if (hit.transform == thisTransform)
                        return true;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }
    }
}
