/*
 * Shared ATM entity type that adds nothing to ShEntity.
 */
using UnityEngine;

public class ShATM : ShEntity
{

}
