/*
 * Client destroyable entity type that adds nothing to ClEntity.
 */
using UnityEngine;

public class ClDestroyable : ClEntity
{

}
