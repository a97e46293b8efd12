/*
 * Adds nothing to Reinforcing; its empty constructor only runs the base one.
 */
using CydaZo.Routines;

namespace CydaZo
   {
   public class ReinforcingStiffness : Reinforcing
      {
      public ReinforcingStiffness()
         {

         }
      }
   }
