/*
 * Concrete subclass of HCBaseOffer adding only an explicit parameterless constructor.
 */
using UnityEngine;

public class Offer : HCBaseOffer
{
    public Offer(){}
}
