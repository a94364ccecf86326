/*
 * A component whose OnDrawGizmos callback, called while Unity draws scene gizmos, draws nothing.
 */
using UnityEngine;

public class UISizer : MonoBehaviour
{
        void OnDrawGizmos ()
        {
                
        }
}
