/*
 * Server-side boat whose MoveTo does nothing and whose obstruction check always reports none.
 */
using UnityEngine;

public class SvBoat : SvTransport {

    bool IsBlocked(out RaycastHit raycastHit) {

        raycastHit = new RaycastHit();
        return false;
    }

    protected override void MoveTo(Vector3 next, Vector3 nextNext) { }
}
