/*
 * Builds A* paths that steer around other units. CanTraverse blocks any node that lies within
 * reach of another live unit, and CalculateStep stops the search after MaxSearchedNodes
 * expansions, falling back to the best partial node. Instances come from PathPool through
 * Construct, which sets the owner, controller, target and endpoints. Reset clears those
 * references, and Recycle hands the object back to the pool for reuse.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Pathfinding;

/// <summary>
/// 자신의 크기를 감안하여 경로 탐색 합니다.
/// </summary>
namespace Pathfinding
{
    public class NewABPath : ABPath
    {
        public Unit Owner = null;
        public Unit Target = null;
        public GameController GC = null;
        /// <summary>
        /// Search cap read by CalculateStep. The check runs before searchedNodes is incremented, so
        /// one node past this count is still expanded before the search stops.
        /// </summary>
        public int MaxSearchedNodes = 200;

        [Obsolete( "Use PathPool<T>.GetPath instead" )]
        public NewABPath( Vector3 start, Vector3 end, Unit inOwner, GameController inGC, Unit inTarget, OnPathDelegate callbackDelegate ) : base( )
        {
            Owner = inOwner;
            GC = inGC;
            Target = inTarget;

            Reset();
            callback = callbackDelegate;
            UpdateStartEnd( start, end );
        }

        public NewABPath( ) : base( )
        {

        }

        /// <summary>
        /// Adds unit spacing to the base rules. Every unit from GC except the owner, dead units and
        /// units whose CharacterCtrl is disabled is tested, with no team check and no exception for
        /// Target. A node is rejected when its horizontal distance to such a unit is below the
        /// owner radius plus that unit's radius plus 1. With radii 0.5 and 1, a node 2.4 away is
        /// blocked and a node 2.5 away is allowed.
        /// </summary>
        public override bool CanTraverse( Node node )
        {
            if( Owner != null && GC != null )
            {
                Vector3 start = new Vector3();
                Vector3 node_pos = new Vector3();
                for( int i = 0 ; i < GC.GetUnitNum() ; i++ )
                {
                    // 자기 자신은 제외
                    if( GC.GetUnit( i ) == Owner || GC.GetUnit( i ).bIsDied || GC.GetUnit( i ).CharacterCtrl.enabled == false )
                        continue;
                    
                    Unit EnemyUnit = GC.GetUnit(i);
                    start = EnemyUnit.GetPosition();
                    node_pos = (Vector3)node.position; 
                    // Copies the node height onto the unit position so the distance ignores
                    // height.
                    start.y = node_pos.y;
                    if( Vector3.Distance( start, node_pos )
                       < Owner.GetRadius() + EnemyUnit.GetRadius() + 1 )
                    {
                        return false;
                    }
                }
            }

            // Base test: the node must be walkable, and the bit at index node.tags must be set in
            // enabledTags. Tag 3 needs bit value 8.
            return node.walkable && (enabledTags >> node.tags & 1) != 0;
        }

        /// <summary>
        /// Constructs a new path object based on the Ser_NewPath class.
        /// Sets #callback to \a callback.
        /// </summary>
        public new static NewABPath Construct( Vector3 start, Vector3 end, Unit Owner, Unit Target, GameController GC, OnPathDelegate callback = null )
        {
            // The pooled instance has been through Reset, so each field is assigned again here.
            var p = PathPool<NewABPath>.GetPath( );
            // Lets the cap branch in CalculateStep return a path to partialBestTarget instead of
            // failing outright.
            p.calculatePartial = true;
            p.Owner = Owner;
            p.GC = GC;
            p.Target = Target;
            p.callback = callback;
            p.UpdateStartEnd( start, end );
            return p;
        }

        /// <summary>
        /// Sends this object back to the typed pool that Construct draws from.
        /// </summary>
        protected override void Recycle( )
        {
            PathPool<NewABPath>.Recycle( this );
        }

        /// <summary>
        /// Drops the unit and controller references so a pooled path keeps none of them.
        /// </summary>
        public override void Reset( )
        {
            base.Reset( );
            Owner = null;
            GC = null;
            Target = null;
        }

        /// <summary>
        /// Runs the A* loop until the path completes, the cap is hit, the open heap runs out or
        /// targetTick passes. On a timeout it returns with CompleteState still NotCalculated, so
        /// the next call resumes from currentR.
        /// </summary>
        public override void CalculateStep(long targetTick)
        {
            int counter = 0;
            while (CompleteState == PathCompleteState.NotCalculated)
            {
                // Cap reached. With a partial target the path is traced to it and marked Partial.
                // Otherwise it is marked Complete and the method returns before the final Trace.
                if (MaxSearchedNodes < searchedNodes)
                {
                    if (calculatePartial && partialBestTarget != null)
                    {

                        CompleteState = PathCompleteState.Partial;
                        Trace(partialBestTarget);
                        LogError("No open points, partialBestTarget");
                    }
                    else
                    {
                        CompleteState = PathCompleteState.Complete;
                        LogError("No open points, MaxSearchedNodes < searchedNodes");
                    }
                    return;
                }

                searchedNodes++;

                //Close the current node, if the current node is the target node then the path is finnished
                if (currentR.node == endNode)
                {
                    CompleteState = PathCompleteState.Complete;
                    break;
                }

                // Keeps the visited node with the lowest heuristic h as the fallback end of a
                // partial path.
                if (currentR.h < partialBestTarget.h)
                {
                    partialBestTarget = currentR;
                }


                // Pushes the neighbours of the current node into the open heap, and CanTraverse
                // filters them.
                currentR.node.Open(runData, currentR, hTarget, this);

                // A count of one item or fewer is treated as an exhausted search: Error() runs and
                // nothing is traced.
                if (runData.open.numberOfItems <= 1)
                {
                    Error();
                    LogError("No open points, whole area searched");
                    return;
                }

                // Takes the open node with the lowest score as the next one to expand.
                currentR = runData.open.Remove();

                // The clock is read only once more than 500 expansions have run since the last
                // check, so a call can run up to about 500 steps past targetTick.
                if (counter > 500)
                {
                    if (System.DateTime.UtcNow.Ticks >= targetTick)
                    {
                        return;
                    }
                    counter = 0;
                }

                counter++;
            }

            // Reached only by the break for endNode, or by a state change from outside this loop.
            if (CompleteState == PathCompleteState.Complete)
            {
                Trace(currentR);
            }
            else if (calculatePartial && partialBestTarget != null)
            {
                CompleteState = PathCompleteState.Partial;
                Trace(partialBestTarget);
            }
        }

    }
}
