/*
 * Updates an array of radio buttons and keeps one pick among them. After every button updates, the
 * first one that is selected but not yet picked becomes picked, and all the others are unpicked
 * and reset. SelectedButton returns the first picked button.
 */
using Microsoft.Xna.Framework.Graphics;

namespace ElementalEntrapment.Components
{
    /// <summary>
    /// Radio buttons of which one at a time is picked.
    /// </summary>
    public class RadioButtonGroup
    {
        private RadioButton[] buttons;

        public RadioButtonGroup(RadioButton[] buttons)
        {
            this.buttons = buttons;
        }

        public void Update()
        {
            foreach (RadioButton button in buttons)
                button.Update();

            // Buttons are updated first so that Selected reflects this frame. The break stops a
            // second selected button in the same frame from taking the pick, so the earlier one in
            // the array wins.
            foreach (RadioButton button in buttons)
            {
                if (button.Selected && !button.IsPicked)
                {
                    foreach (RadioButton other in buttons)
                    {
                        if (other != button)
                        {
                            other.IsPicked = false;
                            other.ResetState();
                        }
                    }
                    button.IsPicked = true;
                    break;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch, bool screenEnabled)
        {
            foreach (RadioButton button in buttons)
                button.Draw(spriteBatch, screenEnabled);
        }

        public RadioButton SelectedButton
        {
            get
            {
                foreach (RadioButton button in buttons)
                    if (button.IsPicked)
                        return button;
                // Returned when no button is picked.
                return null;
            }
        }

        public int Count
        {
            get { return buttons.Length; }
        }
    }
}
