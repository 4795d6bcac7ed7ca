using UnityEngine;


/* Client Restrained version */
public class ClRestrained : ClUsable {
}
