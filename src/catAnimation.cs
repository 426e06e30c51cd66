/*
 * Swaps which of two "sao" objects is active as the animator enters or leaves specific states, and
 * plays a sound on one state. Entering "sit_sleeping_1 0" hides the copy under the right hand's
 * props bone and shows the one directly under the animator; leaving "sit_sleeping_2 0" reverses
 * this.
 */
using UnityEngine;

public class catAnimation : StateMachineBehaviour
{
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (stateInfo.IsName("sit_sleeping_1 0")) {
            Debug.Log("in");
            // Each Find needs this exact bone path; if any name is missing, Find returns null and
            // the next call throws.
            Transform sao = animator.transform.Find("metarig").Find("hips").Find("spine").Find("chest").Find("shoulder_R").Find("upper_arm_R").Find("forearm_R").Find("hand_R").Find("props");

            sao.Find("sao").gameObject.SetActive(false);
            animator.transform.Find("sao").gameObject.SetActive(true);
        }
        if (stateInfo.IsName("sit_throw_rod 0 0")) {
            // The sound plays only while Singleton.timerWorkingBool is false.
            if (!Singleton.timerWorkingBool) {
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("sao_throw", false, false);
            }
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        if (stateInfo.IsName("sit_sleeping_2 0")) {
            Debug.Log("out");
            Transform sao = animator.transform.Find("metarig").Find("hips").Find("spine").Find("chest").Find("shoulder_R").Find("upper_arm_R").Find("forearm_R").Find("hand_R").Find("props");

            sao.Find("sao").gameObject.SetActive(true);
            animator.transform.Find("sao").gameObject.SetActive(false);
        }
    }
}
