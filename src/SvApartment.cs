/*
 * Registers each apartment with svManager. When a player buys one, they get a cloned interior at a
 * reusable offset index, and the ownership is announced.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SvApartment : SvEntrance
{
    public ShApartment apartment;

    public Dictionary<byte, Place> clones = new Dictionary<byte, Place>();
    public Queue<byte> availableOffsets = new Queue<byte>();

    public override void Initialize()
    {
        svManager.apartments.Add(apartment);

        base.Initialize();
    }

    //Server communication
    public void SvSetApartmentOwner(ShPlayer buyer)
    {
        buyer.ownedApartment = apartment;

        byte offsetIndex;
        if (availableOffsets.Count > 0)
        {
            offsetIndex = availableOffsets.Dequeue();
        }
        else
        {
            // Freed offsets are reused first. Otherwise indices count up from 1, so with three
            // clones the next is 4.
            offsetIndex = (byte)(clones.Count + 1);
        }

        //Set offset to user
        buyer.svPlayer.ownedOffset = offsetIndex;

        //Prepare clone
        buyer.ownedPlace = entity.manager.CloneInterior((byte)apartment.manager.placesT.childCount, place.GetIndex(), offsetIndex);
        // The clone was created at index placesT.childCount, the next place slot, and is stored
        // under its offset.
        clones[offsetIndex] = buyer.ownedPlace;

        clones[offsetIndex].transform = buyer.ownedPlace.transform;

        //Set
        Send(SendTo.All, Channel.Reliable, ClPacket.CloneInterior, buyer.ownedPlace.GetIndex(), place.GetIndex(), offsetIndex);
        // Only the buyer is told the apartment ID and its own place index.
        buyer.svPlayer.Send(SendTo.Self, Channel.Reliable, ClPacket.ApartmentOwner, apartment.ID, buyer.ownedPlace.GetIndex());
    }
}
