/*
 * Hosts one KnightRider control over the adorned element as the adorner's only visual and logical
 * child. Layout goes straight to it: measuring returns its desired size, and arranging places it
 * from the origin to fill the whole final size. Each render pass sets its width to the adorned
 * element's rendered width.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using BelnoZo.Presentation.WPF.UserControls;

namespace BelnoZo.Presentation.WPF {
  public class KnightRiderAdorner : Adorner {
    private KnightRider _knightRider;
    private ArrayList _lstLogicalChildren;

    public KnightRiderAdorner(UIElement pElement, KnightRider pKnightRider) : 
      base(pElement) {
      this._knightRider = pKnightRider;
      // The control is registered as both a logical and a visual child so it takes part in layout
      // and rendering. VisualChildrenCount and GetVisualChild must keep reporting exactly this one
      // child.
      AddLogicalChild(this._knightRider);
      AddVisualChild(this._knightRider);      
    }//function

    protected override Size MeasureOverride(Size constraint) {
      this._knightRider.Measure(constraint);
      return this._knightRider.DesiredSize;
    }//function

    protected override Size ArrangeOverride(Size finalSize) {
      this._knightRider.Arrange(new Rect(new Point(0,0), finalSize));
      return finalSize;
    }//function

    protected override void OnRender(DrawingContext drawingContext) {
      this._knightRider.Width = base.AdornedElement.RenderSize.Width;
    }

    protected override int VisualChildrenCount {
      get {
        return 1;
      }
    }

    protected override Visual GetVisualChild(int index) {
      if (index != 0)
        throw new ArgumentOutOfRangeException("index");

      return this._knightRider;
    }

    protected override IEnumerator LogicalChildren {
      get {
        // The list is built on first access and reused after that.
        if (this._lstLogicalChildren == null) {
          this._lstLogicalChildren = new ArrayList();
          this._lstLogicalChildren.Add(this._knightRider);
        }//if
        return this._lstLogicalChildren.GetEnumerator();
      }//get
    }//function
  }//class
}//namespace
