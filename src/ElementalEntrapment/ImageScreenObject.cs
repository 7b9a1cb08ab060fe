/*
 * Draws a screen object with one of three textures chosen by its state (normal, hovered or
 * selected) and keeps its hit box and pixel data in step with the texture shown. The constructor
 * fills the three texture slots from however many images it is given. While the object is enabled,
 * Update rebuilds the bounding box and pixel copy from the current state's texture and then calls
 * the base class. Draw tints the chosen texture and then lets the base class draw. Disable drops
 * the state back to Normal so that the gray tint for disabled objects applies.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ElementalEntrapment
{
    /// <summary>
    /// This specific ScreenObject class manages an image's position, actions, and animations
    /// </summary>
    public class ImageScreenObject : ScreenObject
    {
        protected Texture2D image;
        protected Texture2D imageOver;
        protected Texture2D imageSelect;

        public Texture2D Image
        {
            get { return image; }
            set { image = value; }
        }
        public Texture2D ImageOver
        {
            get { return imageOver; }
            set { imageOver = value; }
        }
        public Texture2D ImageSelect
        {
            get { return imageSelect; }
            set { imageSelect = value; }
        }
        /// <summary>
        /// Any state not listed falls back to the base image, the same as the Normal case.
        /// </summary>
        public Texture2D CurrentTexture
        {
            get
            {
                switch (state)
                {
                    case ScreenObjectState.Normal:
                        return image;
                    case ScreenObjectState.Hovered:
                        return imageOver;
                    case ScreenObjectState.Selected:
                        return imageSelect;
                    default:
                        return image;
                }
            }
        }

        /// <summary>
        /// The first image is assumed to be the Base image, the second image is
        /// the Over image, and the third is the Selected image.
        /// With one image, it is used for every state; with two images,
        /// the Over image is also used as the Selected image.
        /// </summary>
        public ImageScreenObject(String Name, Vector2 Location, params Texture2D[] Images)
        {
            name = Name;
            SetLocation(Location);

            // Zero images leaves all three textures null; images beyond the third are ignored.
            switch (Images.Length)
            {
                case 0:
                    break;
                case 1:
                    image = Images[0];
                    imageOver = image;
                    ImageSelect = image;
                    break;
                case 2:
                    image = Images[0];
                    imageOver = Images[1];
                    ImageSelect = imageOver;
                    break;
                default:
                    image = Images[0];
                    imageOver = Images[1];
                    imageSelect = Images[2];
                    break;
            }

        }

        /// <summary>
        /// Does nothing while disabled, so a disabled object keeps its last box and pixel data, and
        /// base.Update is skipped as well.
        /// </summary>
        public override void Update()
        {
            if (enabled)
            {
                switch (state)
                {
                    case ScreenObjectState.Normal:
                        // The box is padded by 5 pixels on every side, so a 64x32 image at (100,
                        // 50) gives a box at (95, 45) sized 74x42. The pixel array is reallocated
                        // and copied from the texture on every call.
                        boundingBox = new Rectangle((int)Location.X - 5, (int)Location.Y - 5, image.Width + 10, image.Height + 10);
                        textureData = new Color[image.Width * image.Height];
                        image.GetData<Color>(textureData);
                        break;
                    case ScreenObjectState.Hovered:
                        boundingBox = new Rectangle((int)Location.X - 5, (int)Location.Y - 5, imageOver.Width + 10, imageOver.Height + 10);
                        textureData = new Color[imageOver.Width * imageOver.Height];
                        imageOver.GetData<Color>(textureData);
                        break;
                    case ScreenObjectState.Selected:
                        boundingBox = new Rectangle((int)Location.X - 5, (int)Location.Y - 5, imageSelect.Width + 10, imageSelect.Height + 10);
                        textureData = new Color[imageSelect.Width * imageSelect.Height];
                        imageSelect.GetData<Color>(textureData);
                        break;
                }
                // Runs after the fields above are refreshed, so the base class is called with the
                // box and pixels of the current state's texture.
                base.Update();
            }
        }

        public override void Draw(SpriteBatch spriteBatch, Boolean screenEnabled)
        {
            if (visible)
            {
                // Textures are drawn only when a base image exists; base.Draw still runs for every
                // visible object.
                if (image != null)
                {
                    Color tempColor = color;
                    // The gray tint only reaches the Normal branch below; Hovered and Selected use
                    // their own colors whether enabled or not.
                    if (!enabled) tempColor = Color.Gray;
                    switch (state)
                    {
                        case ScreenObjectState.Normal:
                            // A suggested object in the Normal state is drawn as if selected, with
                            // the select texture and select color.
                            if (!suggested)
                                spriteBatch.Draw(image, Location, new Color(tempColor.R, tempColor.G, tempColor.B, alpha));
                            else
                                spriteBatch.Draw(imageSelect, Location, new Color(colorSelect.R, colorSelect.G, colorSelect.B, alpha));
                            break;
                        case ScreenObjectState.Hovered:
                            spriteBatch.Draw(imageOver, Location, new Color(colorOver.R, colorOver.G, colorOver.B, alpha));
                            break;
                        case ScreenObjectState.Selected:
                            spriteBatch.Draw(imageSelect, Location, new Color(colorSelect.R, colorSelect.G, colorSelect.B, alpha));
                            break;
                    }
                }
                base.Draw(spriteBatch, screenEnabled);
            }
        }
        public void Enable()
        {
            enabled = true;
        }
        /// <summary>
        /// State is reset first so a disabled object is drawn through the Normal branch, which is
        /// where the gray tint applies.
        /// </summary>
        public void Disable()
        {
            state = ScreenObjectState.Normal;
            enabled = false;
        }
    }
}
