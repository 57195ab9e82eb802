/*
 * Reacts to units tagged "Creatures" entering its collider, in one of two modes. With bCheckStart
 * set it only counts team 0 arrivals in UnitCount. Otherwise, during BattleBegin, it registers the
 * unit with the controller's current area and, when that succeeds, switches the unit's AI to
 * FindTarget. Start finds GC on the object tagged GameController, choosing the controller
 * component by battle mode.
 */
using UnityEngine;

public class AreaTrigger : MonoBehaviour
{    
    private const string tagName = "Creatures";

    public int AreaIndex;
    public GameController GC;
    public bool bCheckStart;
    public int UnitCount;

    //-------------------- TRIGGER ENTER-------------------//
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag(tagName))
        {
            Unit tempUnit = other.gameObject.GetComponent<Unit>();

            if (bCheckStart)
            {
                if (tempUnit.TeamIndex == 0)
                {
                    // UnitCount only ever increases here.
                    UnitCount++;
                }
            }
            else
            {
                if (GC.battleState == GameController.BattleState.BattleBegin && tempUnit != null )
                {
                    // When AddUnitCurrentArea returns false, the unit's AI state is left
                    // unchanged.
                    if (GC.AddUnitCurrentArea(tempUnit))
                    {
                        tempUnit.AICtrl.ChangeState(AIController.State.FindTarget);
                    }
                }
            }
        }
    }

    void Start()
    {
        switch (SceneController.Mode)
        {
            case SceneController.EBattleMode.FriendVS:
            case SceneController.EBattleMode.HeroVS:
                GC = (GameObject.FindGameObjectWithTag("GameController")).GetComponent<GameController_BattleHero>();
                break;
            case SceneController.EBattleMode.Antique:
                GC = (GameObject.FindGameObjectWithTag("GameController")).GetComponent<GameController_Antiq>();
                break;
            default:
                GC = (GameObject.FindGameObjectWithTag("GameController")).GetComponent<GameController>();
                break;
        }        
    }
}
