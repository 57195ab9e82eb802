/*
 * Only holds a public GameObject array; the component has no behaviour.
 */
using UnityEngine;

public class LoadStepMng : MonoBehaviour
{
    public GameObject[] GOs;

    public LoadStepMng(){}
}
