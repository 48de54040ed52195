namespace De.Lantavo.Common
{
   /// <summary>
   /// Holds the message texts shared by the Lantavo libraries.
   /// </summary>
   public static class LantavoCommonResource
   {
      /// <summary>
      /// The message for a second initialization; {0} is the type's name.
      /// </summary>
      public const string SingletonAlreadyInitialized = "The instance of {0} has already been initialized.";

      /// <summary>
      /// The message for a use before initialization; {0} is the type's name.
      /// </summary>
      public const string SingletonNotInitialized = "The instance of {0} has not been initialized.";

      /// <summary>
      /// The message for a member that is null; {0} is the member's name.
      /// </summary>
      public const string MethodMemberNull = "The member {0} is null.";
   }
}
