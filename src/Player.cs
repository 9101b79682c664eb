/*
 * Runs the player each frame. It reads keyboard and mouse, applies gravity and input, and resolves
 * collisions with static entities and map tiles one axis at a time. It mines or places blocks
 * through a Breaker within a reach radius, and counts down a timer whose expiry kills the player.
 * Draw renders the body, a swinging pickaxe and a tile selector. DrawUI shows the counters, a
 * compass toward the exit, and an end-screen overlay. Once dead or won, Update skips movement and
 * plays one ending sound.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MiningGame
{
    public class Player : Entity
    {
        /// <summary>
        /// Set only by a downward hit in CollisionY and cleared before each vertical move. A jump
        /// needs it to be true.
        /// </summary>
        bool isGrounded;
        /// <summary>
        /// Gravity, reset into the acceleration every frame, in pixels per 60 fps frame squared.
        /// </summary>
        private float g = 0.2f;
        /// <summary>
        /// m_Strength is passed to Breaker.Break, caps the swing speed at twice its value, and
        /// above 0.7 selects the gold pickaxe. range is the reach of four tiles, measured from the
        /// sprite center to the mouse.
        /// </summary>
        private float max_speed_x = 3f, max_speed_y = 15f, friction = 0.4f, m_Strength = 0.5f, range = Map.TILESIZE * 4, rotationalVelocity, rotationalAcceleration, rotation;
        /// <summary>
        /// Multiplier for every UI sprite and text size.
        /// </summary>
        public static int UIScale = 4;
        /// <summary>
        /// +1 faces right and -1 faces left. It flips the sprites and picks the pickaxe pivot and
        /// offset.
        /// </summary>
        private int dir = 1;

        private Breaker breaker;
        private List<Bounds> bs;

        private Texture2D selectorTexture, handTexture, pickaxeTexture, goldPickaxeTexture, eTexture, compassTexture, arrowTexture, goldTexture, timeTexture, blockTexture, exitTexture, pixelTexture;

        private Vector2 exitPosition;
        /// <summary>
        /// X is the horizontal acceleration while A or D is held. Y is the one-frame upward push of
        /// a jump.
        /// </summary>
        private Vector2 speed = new Vector2(1.5f, 5);
        /// <summary>
        /// Passed by ref to the Breaker, which can change them. They are also spent by AddStats and
        /// Place.
        /// </summary>
        private int blocks, gold;
        private bool isDead, hasWon;
        /// <summary>
        /// isDead becomes true once this timer's Update returns false.
        /// </summary>
        private Timer deathTimer;

        private MouseState mouse;

        /// <summary>
        /// Last frame's keyboard, so an E press can be detected on release.
        /// </summary>
        private KeyboardState prevKey;

        /// <summary>
        /// Shared by both endings, so only one end sound ever plays.
        /// </summary>
        private bool played;

        /// <summary>
        /// drawE and ePos are recomputed in CalculateMovement each frame. bobbingFactor only grows.
        /// </summary>
        private bool drawE;
        private Vector2 ePos;
        private float bobbingFactor;
        /// <summary>
        /// Overlay scale for the end screen, easing from 0 toward 1.
        /// </summary>
        float scalingDeath;

        /// <summary>
        /// Overlay rotation in degrees, easing from 45 toward 0.
        /// </summary>
        private float scalingRotation = 45;

        /// <summary>
        /// Makes itself the camera target and fetches textures from Scene.Assets by key. time is
        /// the countdown length handed to the Timer.
        /// </summary>
        public Player(Texture2D texture, Vector2 position, Vector2 exitPos, float time) : base(texture, position)
        {
            this.Tag = EntityTag.Player;
            bs = new List<Bounds>();

            Scene.GameManager.GetCamera().SetTarget(this);

            breaker = new Breaker(Scene.GameManager.GetMap(), Scene.Assets["BreakingTileset"]);
            selectorTexture = Scene.Assets["Selector"];
            handTexture = Scene.Assets["PlayerHandTexture"];
            pickaxeTexture = Scene.Assets["Pickaxe"];
            goldPickaxeTexture = Scene.Assets["GoldPickaxe"];
            eTexture = Scene.Assets["EButton"];
            compassTexture = Scene.Assets["Compass"];
            arrowTexture = Scene.Assets["Arrow"];
            goldTexture = Scene.Assets["Gold"];
            timeTexture = Scene.Assets["Time"];
            exitTexture = Scene.Assets["Exit"];
            blockTexture = Scene.Assets["Block"];
            pixelTexture = Scene.Assets["Pixel"];

            exitPosition = exitPos;
            deathTimer = new Timer(time);
        }

        public override void Update(GameTime gameTime, List<Entity> entities)
        {
            if (!isDead && !hasWon)
            {
                // Advanced only while alive. Once it reports expiry, this branch is skipped on
                // every later frame.
                isDead = !deathTimer.Update(gameTime);

                // Cleared each frame so the pickaxe accelerates only while the left button is
                // held.
                rotationalAcceleration = 0;


                // Acceleration is rebuilt from gravity plus input every frame rather than
                // accumulated. Input must run before movement so the integration sees it.
                _acceleration = Vector2.Zero;
                float dT = (float)gameTime.ElapsedGameTime.TotalSeconds;
                _acceleration.Y = g;

                CalculateInput();
                CalculateMovement(dT, entities);

                mouse = Mouse.GetState();
                // The mouse is converted to world coordinates, then snapped down to its tile
                // corner. With a tile size of 16, (37, 50) snaps to (32, 48).
                Vector2 mouseCoordinates = Scene.GameManager.GetCamera().VecToRelative(new Vector2(mouse.X, mouse.Y));
                Vector2 relativePosition = Vector2.Floor(mouseCoordinates / Map.TILESIZE) * Map.TILESIZE;

                // Out of reach, neither breaking nor placing happens, though Breaker.Update below
                // still runs.
                if (Vector2.Distance(_position + new Vector2(_texture.Width / 2, _texture.Height / 2), mouseCoordinates) <= range)
                {

                    if (mouse.LeftButton == ButtonState.Pressed)
                    {
                        // Called on every frame the button is held, with the current strength.
                        breaker.Break(mouseCoordinates, m_Strength, gameTime);

                        dir = System.Math.Sign(relativePosition.X - _position.X + _texture.Width / 2);
                        // Drives the pickaxe swing for this frame.
                        rotationalAcceleration = .1f;
                    }

                    // Placing needs a block in stock and a target cell that does not overlap the
                    // player's own bounds, so the player cannot place a block inside itself.
                    if (mouse.RightButton == ButtonState.Pressed && blocks > 0 && !Collision.AABBvsAABB(Bounds, new Bounds(relativePosition, Map.TILESIZE, Map.TILESIZE)))
                    {
                        breaker.Place(mouseCoordinates, Map.BlockType.Block, ref blocks);
                        // Lighting is raised around the new block after it is placed.
                        Scene.GameManager.GetMap().RecalculateLightAtPos(mouseCoordinates);

                        dir = System.Math.Sign(relativePosition.X - _position.X + _texture.Width / 2);
                    }
                }

                breaker.Update(gameTime, ref blocks, ref gold);

                rotationalVelocity += rotationalAcceleration;
                // Swing speed is kept between 0 and twice the strength, so strength 0.5 caps it at
                // 1.
                rotationalVelocity = MathHelper.Clamp(rotationalVelocity, 0, 2 * m_Strength);

                // Scaled by elapsed time times 60, so the speed means radians per frame at 60 fps.
                rotation += rotationalVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds * 60;

                // With no swing input, speed and angle lose 20% toward zero each frame. This
                // returns the pickaxe to rest.
                if (rotationalAcceleration < 0.01f)
                {
                    rotationalVelocity = MathHelper.Lerp(rotationalVelocity, 0, 0.2f);
                    rotation = MathHelper.Lerp(rotation, 0, 0.2f);
                }

                // Stored last, so CalculateMovement earlier this frame still compared E against
                // the previous frame.
                prevKey = Keyboard.GetState();
            }
            else
            {
                // Death is checked first, and because played is shared, whichever ending comes
                // first is the only sound.
                if(isDead && !played)
                {
                    Scene.Sounds["Death"].CreateInstance().Play();
                    played = true;
                }

                if(hasWon && !played)
                {
                    Scene.Sounds["Win"].CreateInstance().Play();
                    played = true;
                }
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            SpriteEffects se = (dir == 1) ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
            Vector2 origin, offset;
            // The pivot sits at the handle end of the pickaxe. Origin and offset are mirrored when
            // facing left so the handle stays in the hand.
            origin = (dir == 1) ? new Vector2(0, 3.5f) : new Vector2(7, 3.5f);
            offset = (dir == 1) ? new Vector2(3, 17) : new Vector2(10, 17);


            // Light is sampled at the tile one row below the tile under the player's top-left
            // corner, and darkens the body, pickaxe and hand.
            float lightLevel = Scene.GameManager.GetMap().GetLuminosity((int)_position.X / Map.TILESIZE, (int)_position.Y / Map.TILESIZE + 1);

            spriteBatch.Draw(_texture, _position, _texture.Bounds, Color.White * lightLevel, 0f, Vector2.Zero, Vector2.One, se, 0f);

            Texture2D tex = (m_Strength > 0.7f) ? goldPickaxeTexture : pickaxeTexture;

            // The angle is multiplied by dir so the swing mirrors when facing left.
            spriteBatch.Draw(tex, _position + offset, tex.Bounds, Color.White * lightLevel, rotation * dir, origin, Vector2.One, se, 0f);
            // The hand is drawn after the pickaxe so it covers the handle.
            spriteBatch.Draw(handTexture, _position, _texture.Bounds, Color.White * lightLevel, 0f, Vector2.Zero, Vector2.One, se, 0f);

            breaker.Draw(spriteBatch);

            mouse = Mouse.GetState();
            Vector2 mouseCoordinates = Scene.GameManager.GetCamera().VecToRelative(new Vector2(mouse.X, mouse.Y));
            Vector2 relativePosition = Vector2.Floor(mouseCoordinates / Map.TILESIZE) * Map.TILESIZE;
            // Same reach test as Update. The selector is tinted red when the cell is out of reach.
            if (Vector2.Distance(_position + new Vector2(_texture.Width / 2, _texture.Height / 2), mouseCoordinates) <= range)
            {
                spriteBatch.Draw(selectorTexture, relativePosition, Color.White);
            }
            else
                spriteBatch.Draw(selectorTexture, relativePosition, Color.Red);

            bobbingFactor += 0.05f;

            if (drawE)
            {
                // ePos is reset to its base every Update, so adding a sine here offsets the prompt
                // by one sine step and makes it bob.
                ePos.Y += MathF.Sin(bobbingFactor);

                spriteBatch.Draw(eTexture, ePos, eTexture.Bounds, Color.White, 0f, new Vector2(eTexture.Width / 2, eTexture.Height / 2), Vector2.One, SpriteEffects.None, 0f);
            }
        }

        /// <summary>
        /// Angle from a to b in radians. 0 points along +X and positive angles turn toward +Y,
        /// which is down the screen.
        /// </summary>
        private float angle(Vector2 a, Vector2 b)
        {
            return MathF.Atan2(b.Y - a.Y, b.X - a.X);
        }

        /// <summary>
        /// Three icon rows at y 20, 100 and 180. Each count sits 20 px right of its scaled icon.
        /// </summary>
        public override void DrawUI(GameTime gameTime)
        {
            UI.Draw(goldTexture, new Vector2(10, 20), Vector2.One * UIScale, Vector2.Zero, 0f, Color.White);
            UI.DrawText(gold.ToString(), new Vector2(goldTexture.Width * UIScale + 20, 20), UIScale, Color.White);

            UI.Draw(blockTexture, new Vector2(10, 100), Vector2.One * UIScale, Vector2.Zero, 0f, Color.White);
            UI.DrawText(blocks.ToString(), new Vector2(blockTexture.Width * UIScale + 20, 100), UIScale, Color.White);

            UI.Draw(timeTexture, new Vector2(10, 180), Vector2.One * UIScale, Vector2.Zero, 0f, Color.White);
            // The remaining time is shown with no decimals.
            UI.DrawText(string.Format("{0:F0}", deathTimer.TimeLeft), new Vector2(timeTexture.Width * UIScale + 20, 180), UIScale, Color.White);

            // The compass is anchored to the top-right corner, 30 px in from both edges.
            Vector2 compassPos = new Vector2(Scene.GameManager.GetCamera().Bounds.Width, 0) + new Vector2(-compassTexture.Width * UIScale - 30, 30);

            UI.Draw(compassTexture, compassPos, Vector2.One * UIScale, Vector2.Zero, 0f, Color.White);

            float angle_ = angle(_position + new Vector2(_texture.Width / 2, _texture.Height / 2), exitPosition + new Vector2(exitTexture.Width / 2, exitTexture.Height / 2));

            // The arrow pivots at its bottom center, placed at the compass center. The 90° offset
            // aligns the Atan2 angle with the arrow sprite.
            UI.Draw(arrowTexture, compassPos + new Vector2(compassTexture.Width * UIScale / 2, compassTexture.Height * UIScale / 2), Vector2.One * UIScale, new Vector2(arrowTexture.Width / 2f, arrowTexture.Height), angle_ + MathHelper.ToRadians(90), Color.White);

            if (isDead)
            {
                // Each frame, scale gains 10% of its gap to 1 and rotation loses 10% toward 0. The
                // first frame gives 0.1 and 40.5°. A one-pixel texture is stretched to the screen
                // to form the backdrop.
                scalingDeath = MathHelper.Lerp(scalingDeath, 1f, 0.1f);
                scalingRotation = MathHelper.Lerp(scalingRotation, 0, 0.1f);
                Vector2 screenSize = new Vector2(Scene.GameManager.GetCamera().Bounds.Width, Scene.GameManager.GetCamera().Bounds.Height);

                UI.Draw(pixelTexture, screenSize / 2, screenSize * scalingDeath, new Vector2(.5f), MathHelper.ToRadians(scalingRotation), Color.Black);
                UI.Draw(Scene.Assets["Death"], screenSize / 2, new Vector2(UIScale), new Vector2(Scene.Assets["Death"].Width / 2, Scene.Assets["Death"].Height / 2), MathHelper.ToRadians(scalingRotation), Color.White);
            }

            if(hasWon)
            {
                // Same easing fields as the death screen, but with a white backdrop and a black
                // image.
                scalingDeath = MathHelper.Lerp(scalingDeath, 1f, 0.1f);
                scalingRotation = MathHelper.Lerp(scalingRotation, 0, 0.1f);
                Vector2 screenSize = new Vector2(Scene.GameManager.GetCamera().Bounds.Width, Scene.GameManager.GetCamera().Bounds.Height);

                UI.Draw(pixelTexture, screenSize / 2, screenSize * scalingDeath, new Vector2(.5f), MathHelper.ToRadians(scalingRotation), Color.White);
                UI.Draw(Scene.Assets["Win"], screenSize / 2, new Vector2(UIScale), new Vector2(Scene.Assets["Win"].Width / 2, Scene.Assets["Win"].Height / 2), MathHelper.ToRadians(scalingRotation), Color.Black);
            }
        }

        /// <summary>
        /// X is the strength gain, Y the seconds added, and Z the gold cost. Gold is spent even
        /// when neither cap allows an upgrade, and nothing happens if gold is short.
        /// </summary>
        public void AddStats(Vector3 stats)
        {
            if (gold >= (int)stats.Z)
            {
                gold -= (int)stats.Z;
                // The cap is checked before adding, so 0.6 plus 0.2 ends at 0.8.
                if (m_Strength < 0.7)
                {
                    m_Strength += stats.X;
                }
                if (deathTimer.TimeLeft < 600)
                {
                    deathTimer.TimeLeft += stats.Y;

                }
            }
        }

        public void FinishGame()
        {
            // From the next Update on, movement stops and the win sound plays.
            hasWon = true;
        }

        void CalculateInput()
        {
            KeyboardState kb = Keyboard.GetState();

            if(kb.IsKeyDown(Keys.A))
            {
                _acceleration.X = -speed.X;
                dir = -1;
            }
            // D is checked after A, so holding both moves right.
            if(kb.IsKeyDown(Keys.D))
            {
                _acceleration.X = speed.X;
                dir = 1;
            }
            // Replaces gravity for one frame with an upward push. Clearing isGrounded blocks a
            // second jump until landing.
            if(kb.IsKeyDown(Keys.Space) && isGrounded)
            {
                _acceleration.Y = -speed.Y;
                isGrounded = false;
            }
        }

        void CalculateMovement(float deltaTime, List<Entity> entities)
        {
            // Velocity and acceleration are in pixels per 60 fps frame.
            _velocity += _acceleration;          

            //SPEED CLAMP
            _velocity.X = MathHelper.Lerp(_velocity.X, 0, friction);
            // Friction runs before the clamp. Holding D gives 1.5 then 0.9, and 0.9 + 1.5 gives
            // 1.44, converging on 2.25, below the cap of 3.
            _velocity.X = MathHelper.Clamp(_velocity.X, -max_speed_x, max_speed_x);
            _velocity.Y = MathHelper.Clamp(_velocity.Y, -max_speed_y, max_speed_y);
            

            // X is moved and resolved before Y, so each overlap is pushed out along the only axis
            // just moved.
            _position.X += _velocity.X * deltaTime * 60;           

            foreach(var i in entities)
            {
                if(i.Tag == EntityTag.Static)
                    CollisionX(i.Bounds);
            }

            // Map tiles are queried after static entities have already pushed the player.
            foreach (var i in Scene.GameManager.GetMap().GetCollidedBounds(this.Bounds))
                CollisionX(i);

            // Grounded only while a downward collision below sets it again, so walking off a
            // ledge leaves no jump in mid-air.
            isGrounded = false;
            _position.Y += _velocity.Y * deltaTime * 60;

            foreach (var i in entities)
            {
                if (i.Tag == EntityTag.Static)
                    CollisionY(i.Bounds);
            }

            foreach (var i in Scene.GameManager.GetMap().GetCollidedBounds(this.Bounds))
                CollisionY(i);


            // Hidden unless some interactable in the list is within 50 px this frame.
            drawE = false;
            foreach (var i in entities)
            {
                // Only interactables within 200 px are checked further.
                if (i.Tag == EntityTag.Interactable &&
                    Collision.PointvsCircle(_position + new Vector2(_texture.Width / 2, _texture.Height / 2), new Circle(i.GetPosition() + new Vector2(i.GetTexture().Width / 2, i.GetTexture().Height / 2), 200)))
                {
                    if (Collision.PointvsCircle(_position + new Vector2(_texture.Width / 2, _texture.Height / 2), new Circle(i.GetPosition() + new Vector2(i.GetTexture().Width / 2, i.GetTexture().Height / 2), 50)))
                    {
                        drawE = true;
                        // Centered horizontally on the interactable, 7 px above its top.
                        ePos = i.GetPosition() + new Vector2((float)i.GetTexture().Width / 2, -7);

                        // Fires when E goes from down to up, so each press interacts once.
                        if (Keyboard.GetState().IsKeyUp(Keys.E) && prevKey.IsKeyDown(Keys.E))
                        {
                            i.Interact(this);
                        }
                    }
                }
            }
        }

        void CollisionX(Bounds shape)
        {
            if (Collision.AABBvsAABB(Bounds, shape))
            {
                // The direction comes from the velocity sign. Moving right with the right edge at
                // 20 into a tile starting at 16 pushes back 4. With zero velocity there is no
                // push, but the velocity is still zeroed.
                float distance = Collision.DistanceCollision(System.Math.Sign(_velocity.X), _position.X + _texture.Width, shape.Left, _position.X, shape.Right);
                _position.X += -System.Math.Sign(_velocity.X) * distance;
                _velocity.X = 0;
                _acceleration.X = 0;
            }
        }

        void CollisionY(Bounds shape)
        {
            if (Collision.AABBvsAABB(Bounds, shape))
            {
                int sign = System.Math.Sign(_velocity.Y);
                float distance = Collision.DistanceCollision(sign, _position.Y + _texture.Height, shape.Top, _position.Y, shape.Bottom);

                // Only a downward hit grounds the player. An upward hit zeroes the velocity and
                // ends the jump.
                if (sign > 0)
                    isGrounded = true;

                _position.Y += -sign * distance;
                _velocity.Y = 0;
                _acceleration.Y = 0;
            }
        }
    }
}
