namespace PELSALIA.AoK
{
    /// <summary>
    /// Value Object dispatched in <see cref="ISelectValueWidget.ValueChanged"/>
    /// </summary>
    public class SelectedValueChangedVO
    {
        public float NewValue;
    }
}
