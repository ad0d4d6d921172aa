/*
 * Event arguments wrapping one value of the type parameter (named ICosmosDevice, but any type),
 * fixed at construction and read through Item.
 */
using System;

namespace Galmeria.Cosmos
{
   public class EventArgs<ICosmosDevice> : EventArgs
   {
       private ICosmosDevice item;

       public EventArgs(ICosmosDevice item)
       {
           this.item = item;
       }
       public ICosmosDevice Item
       {
           get
           {
               return item;
           }
       }
   }
}
