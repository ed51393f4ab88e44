/*
 * Draws text with a drop shadow by stacking two FLabel children built with the same settings: a
 * shadow copy and the main label. Every text, color, wrap, justification and shrink setting is
 * forwarded to both so they stay in step. Whenever the node's extents change, both are re-centred
 * within them.
 */
using UnityEngine;

public class FLabelDropshadow : FNode
{
	protected FLabel mLabel;

	protected FLabel mDropShadow;

	public FLabelDropshadow(string name, string fontStyleName, string text, float pointSize, bool shrinkToFitContainer = true, bool usesMarkup = true, bool convertToEllipses = false) : base(name)
	{
		// The shadow is created and parented before the label; in Futile's display order later
		// children draw over earlier ones, so the label sits on top.
		mDropShadow = new FLabel(this.Name + ".DropShadow", fontStyleName, text, pointSize, shrinkToFitContainer, usesMarkup, convertToEllipses);
		mDropShadow.Color = Color.blue;
		mDropShadow.SetParent(this);
		mLabel = new FLabel(this.Name + ".DropShadow", fontStyleName, text, pointSize, shrinkToFitContainer, usesMarkup, convertToEllipses);
		mLabel.SetParent(this);
	}

	public string Text
	{
		get
		{
			return mLabel.Text;
		}
		set
		{
			mLabel.Text = value;
			mDropShadow.Text = value;
		}
	}

	public void SetTextColor(Color color, Color dropShadowColor)
	{
		mLabel.Color = color;
		mDropShadow.Color = dropShadowColor;
	}

	public void Wrap(bool wrap)
	{
		mLabel.Wrap = wrap;
		mDropShadow.Wrap = wrap;
	}

	public void Justify(FNode.Sides jx, FNode.Sides jy = FNode.Sides.MIDDLE)
	{
		mDropShadow.Justify(jx, jy);
		mLabel.Justify(jx, jy);
	}

	public override void SelfResizeExtents()
	{
		base.SelfResizeExtents();
		Layout();
	}

	protected void Layout()
	{
		// Both take the node's full extents, but only the shadow gets the 2, -2 offset, which is
		// what leaves it visible behind the label.
		mDropShadow.DockInside(this, FNode.InnerDock.CENTER, Extents.size, 2.0f, -2.0f);
		mLabel.DockInside(this, FNode.InnerDock.CENTER, Extents.size, 0.0f, 0.0f);
	}

	public void ShrinkToFitContainer(bool which)
	{
		mDropShadow.ShrinkToFitContainer(which);
		mLabel.ShrinkToFitContainer(which);
	}
}
