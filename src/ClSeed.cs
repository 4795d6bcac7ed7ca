using UnityEngine;

/* Client Seed version */
public class ClSeed : ClPlaceable {
}
