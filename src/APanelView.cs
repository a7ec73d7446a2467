/*
 * The panel counterpart of the dialog base. The generic subclass checks that the properties are
 * exactly of type P, then calls the abstract PropertiesUpdated before storing them as
 * oldProperties. The non-generic base ignores properties, and ClosePanel routes closing through
 * UIService using this panel's ScreenId.
 */
namespace PELSALIA.AoK
{
    public abstract class APanelView<P> : APanelView where P : IUIProperties
    {
        protected P oldProperties;

        protected abstract void PropertiesUpdated(P newProperties);

        public override void SetNewProperties(IUIProperties newProperties)
        {
            if (newProperties.GetType() != typeof (P))
            {
                GGLog.LogError(string.Format("The given ui property type {0} is not the expected {1}.", newProperties.GetType().Name, typeof (P).Name), LogMessageType.UserInterface);
                return;
            }

            var p = (P) newProperties;
            // The hook runs while oldProperties still holds the previous set, so implementations
            // can compare the two.
            PropertiesUpdated(p);
            oldProperties = p;
        }
    }

    public abstract class APanelView : AUIView
    {
        public virtual void SetNewProperties(IUIProperties newProperties)
        {
        }

        protected void ClosePanel()
        {
            UIService.ClosePanel(ScreenId);
        }
    }
}
