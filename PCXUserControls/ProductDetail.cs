using System;

namespace PCXUserControls
{
   /// <summary>
   /// Event arguments that carry a single line of product detail text.
   /// </summary>
   public class ProductDetail : EventArgs
   {
      public ProductDetail()
      { }
      public ProductDetail(string text)
      {
         DetailText = text;
      }
      public string DetailText { get; set; }

   }
}
