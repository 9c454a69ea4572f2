/*
 * Animator state behaviour that overrides none of the base callbacks.
 */
using UnityEngine;

public class Walk : StateMachineBehaviour
{
    

}
