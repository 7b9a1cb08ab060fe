#!/usr/bin/env python3
"""Writes the blank placeholder content (flat-colour PNGs, silent WAVs, sprite fonts,
the curve, the raw text files) and Content.mgcb. Run: python3 Content/make-placeholders.py"""
import os, struct, zlib

os.chdir(os.path.dirname(os.path.abspath(__file__)))
textures, effects, songs, fonts = [], [], [], []


def write(path, data):
    os.makedirs(os.path.dirname(path) or ".", exist_ok=True)
    with open(path, "wb" if isinstance(data, bytes) else "w") as f:
        f.write(data)


def tex(name, w, h, colour, box=None):
    """A w x h PNG of one colour; with box = (x, y, bw, bh) only that part is coloured, the rest clear."""
    r, g, b, a = (tuple(colour) + (255,))[:4]
    x, y, bw, bh = box or (0, 0, w, h)
    clear = b"\0\0\0\0"
    full = b"\0" + clear * x + bytes((r, g, b, a)) * bw + clear * (w - x - bw)
    empty = b"\0" + clear * w
    raw = b"".join(full if y <= i < y + bh else empty for i in range(h))
    chunk = lambda t, d: struct.pack(">I", len(d)) + t + d + struct.pack(">I", zlib.crc32(t + d))
    write(name + ".png", b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", w, h, 8, 6, 0, 0, 0))
          + chunk(b"IDAT", zlib.compress(raw, 9)) + chunk(b"IEND", b""))
    textures.append(name + ".png")


def sheet(name, frames, colour, inset=0):
    """A sprite sheet cut by AnimatedTexture into Width / frameCount wide frames (75 = one tile);
    frames is the fewest it is loaded with, so no frame is wider than a tile; at most 2048 wide (Reach)."""
    fw = min(75, 2048 // frames)
    tex(name, fw * frames, 75, colour, (0, inset, fw * frames, 75 - 2 * inset))


def button(prefix, w, h, colour, states=("Unpressed", "Highlighted", "Depressed"), box=None):
    r, g, b = colour
    shade = {"Unpressed": colour, "Highlighted": (min(r + 70, 255), min(g + 70, 255), min(b + 70, 255)),
             "Depressed": (r * 3 // 5, g * 3 // 5, b * 3 // 5), "Disabled": (90, 90, 90)}
    for s in states:
        tex(prefix + s, w, h, shade[s], box)


def wav(name, seconds):
    data = b"\0" * (int(44100 * seconds) * 4)
    write(name + ".wav", b"RIFF" + struct.pack("<I", 36 + len(data)) + b"WAVEfmt "
          + struct.pack("<IHHIIHH", 16, 1, 2, 44100, 44100 * 4, 4, 16) + b"data" + struct.pack("<I", len(data)) + data)
    (songs if seconds >= 1 else effects).append(name + ".wav")


# Backgrounds, board, game
tex("Textures/Backgrounds/gameBackground", 1280, 720, (18, 28, 44))
tex("Textures/Backgrounds/menuBackground", 1280, 720, (26, 20, 40))
tex("Textures/Backgrounds/options", 400, 300, (40, 40, 64))
tex("Textures/Game/CLICK", 200, 100, (200, 60, 60))
tex("Textures/Game/cursor", 16, 16, (255, 255, 255))
tex("Textures/Game/playButton", 512, 148, (60, 150, 70))
tex("Textures/Game/boardOil", 600, 600, (10, 8, 6, 120))
tex("Textures/Game/grid", 600, 600, (255, 255, 255, 30))
tex("Textures/Game/tile", 75, 75, (255, 255, 255, 170))
tex("Textures/Game/tileHighlighted", 75, 75, (255, 255, 255, 80))
tex("Textures/Game/tileMovePossible", 75, 75, (0, 220, 0, 140))
tex("Textures/Game/bubble", 200, 100, (255, 255, 255))
tex("Textures/Tutorial/highlighted", 75, 75, (255, 255, 0, 110))
for n in "13457":
    tex("Textures/" + n, 512, 512, (255, 200, 120))  # particles, drawn around (256, 256)
tex("Textures/2", 128, 128, (200, 200, 255))
tex("Textures/6", 64, 64, (255, 80, 80))
tex("Textures/explosion1", 512, 512, (255, 140, 0))
tex("Textures/explosion4", 512, 512, (255, 60, 0))
tex("Textures/Loading2", 64, 64, (220, 220, 220))
for i, colour in enumerate([(230, 200, 60), (60, 200, 220), (220, 220, 220)]):
    tex("Textures/Fireball/animal%d" % i, 64, 64, colour)  # MainMenu's shooting game
tex("Textures/Fireball/bear", 96, 96, (140, 90, 40))
tex("Textures/Components/RadioButton/radiobutton_idle1", 32, 32, (120, 120, 120))
tex("Textures/Components/RadioButton/radiobutton_hovered1", 32, 32, (200, 200, 200))
tex("Textures/Components/RadioButton/radiobutton_selected1", 32, 32, (240, 200, 0))
tex("Textures/Components/BoxList/frame", 520, 480, (30, 30, 50, 200))
tex("Textures/Components/BoxList/item", 490, 75, (60, 60, 90))
tex("Textures/Components/Grid/gridLine", 2, 2, (255, 255, 255))
tex("Textures/Controls/boxOther", 450, 300, (0, 0, 0, 150))

# Pieces (one colour per faction), selection, AI thinking, captures
for name, frames, colour in [("pieceConservationAnimated", 22, (40, 170, 60)), ("pieceLighthouse", 31, (70, 210, 100)),
                             ("pieceSeal", 2, (30, 120, 50)), ("pieceNatureAnimated", 8, (60, 140, 230)),
                             ("pieceMoon", 29, (110, 180, 250)), ("pieceTree", 8, (40, 90, 180)),
                             ("pieceOilAnimated", 16, (20, 20, 20)), ("pieceRogueAnimated", 6, (200, 40, 40)),
                             ("pieceLightning", 4, (235, 100, 60)), ("pieceTrex", 10, (150, 25, 25))]:
    sheet("Textures/Game/" + name, frames, colour, 8)
sheet("Textures/Game/pieceSelectedAnimated", 15, (255, 255, 0, 110))
sheet("Textures/Game/aiThinking", 3, (255, 255, 255, 160))
for i, frames in enumerate([16, 4, 20, 6]):
    sheet("Textures/Game/capture%d" % (i + 1), frames, (255, 140, 0, 160))

# Buttons and labels
button("Textures/Controls/Buttons/buttonOptions", 75, 40, (70, 110, 170))
button("Textures/Controls/Buttons/buttonExit", 75, 40, (170, 70, 70))
button("Textures/Controls/Buttons/buttonMenu", 75, 40, (70, 110, 170))
button("Textures/Controls/Buttons/buttonResume", 150, 66, (60, 150, 70))
button("Textures/Controls/Buttons/buttonGo", 80, 40, (60, 150, 70))
button("Textures/Controls/Buttons/buttonWin", 130, 50, (60, 150, 70))
button("Textures/Controls/Buttons/buttonNoFriends", 130, 50, (170, 70, 70))
all4 = ("Unpressed", "Highlighted", "Depressed", "Disabled")
button("Textures/Controls/Buttons/buttonBack", 150, 66, (170, 70, 70), all4)
button("Textures/Controls/Buttons/buttonPlay", 150, 66, (60, 150, 70))
button("Textures/Controls/Buttons/buttonCreate", 397, 125, (70, 110, 170), all4)
button("Textures/Controls/Buttons/buttonJoin", 397, 125, (70, 110, 170), all4)
button("Textures/Controls/Buttons/buttonShuffleBoard", 177, 33, (130, 90, 160), all4)
button("Textures/Controls/Buttons/buttonSwitchPieces", 177, 33, (130, 90, 160), all4)
# ControlBox draws these five over one another at (750, 483): each is clear but for its own button.
for name, x, y in [("Undo", 0, 11), ("Redo", 134, 11), ("Hint", 268, 11), ("Grid", 65, 50), ("Fun", 204, 50)]:
    button("Textures/Controls/control" + name, 382, 84, (70, 110, 170), all4, (x, y, 114, 34))
for name in ["Arrangement", "BoardSize", "GameType", "YourPieces"]:
    tex("Textures/Controls/Labels/label" + name, 190, 45, (50, 80, 120))
for name in ["Tutorial", "QuickPlay", "CustomGame", "Campaign", "Multiplayer"]:
    tex("Textures/Controls/Rotary/label" + name, 200, 71, (50, 80, 120))

# Campaign characters, level descriptions (opponent of level N of faction F = F's Nth name in Globals)
campaign = {
    "Conservation": ((60, 140, 80), "democrats birds peta oceana wwf epa greenpeace irwin whales obama",
                     ["Democrats", "Birds", "PETA", "Oceana", "WWF", "EPA", "Greenpeace", "Steve Irwin", "Whales", "Obama"]),
    "Nature": ((70, 120, 190), "dolphins louisiana gore seagull seals tree pickles penguin bears mother_nature",
               ["Dolphins", "Louisiana", "Al Gore", "Seagull", "Seals", "Tree", "Pickles", "Penguin", "Bears", "Mother Nature"]),
    "Oil": ((80, 80, 80), "republicans deepwater fat_cats offshore bono shell haliburton exxon chevron tony",
            ["Republicans", "Deepwater", "Fat Cats", "Offshore", "Bono", "Shell", "Haliburton", "Exxon", "Chevron", "Tony"]),
    "Rogue": ((170, 60, 60), "meerkat evil_birds florida rings navy_seals godzira egg penguinBad grylls chuck",
              ["Meerkat", "Evil Birds", "Florida", "Rings", "Navy Seals", "Godzira", "Egg", "Bad Penguin", "Grylls", "Chuck"]),
}
for faction, (colour, pictures, levels) in campaign.items():
    for picture in pictures.split():
        tex("Campaign Characters/%s/%s" % (faction, picture.replace("_", " ")), 150, 200, colour)
    for i, level in enumerate(levels):
        write("Campaign Level Descriptions/%s/%sLevel%d.txt" % (faction, faction, i + 1),
              "Level %d: %s.\nConnect all your pieces into one group first.\n" % (i + 1, level))
write("Credits/Credits.txt", "Fun in the Gulf\n\nA game of Lines of Action.\n\nThanks for playing!\n")

# Fonts (DejaVu Sans, Debian fonts-dejavu-core), curve
for name, size in [("soulmission20", 20), ("ComponentFont", 16), ("destruccion26", 26), ("font", 18),
                   ("36days22", 22), ("buzz26", 26), ("bubbleFont", 14)]:
    write("Fonts/%s.spritefont" % name, """<?xml version="1.0" encoding="utf-8"?>
<XnaContent xmlns:Graphics="Microsoft.Xna.Framework.Content.Pipeline.Graphics">
  <Asset Type="Graphics:FontDescription">
    <FontName>DejaVu Sans</FontName>
    <Size>%d</Size>
    <Spacing>0</Spacing>
    <UseKerning>true</UseKerning>
    <Style>Regular</Style>
    <CharacterRegions><CharacterRegion><Start>&#32;</Start><End>&#126;</End></CharacterRegion></CharacterRegions>
  </Asset>
</XnaContent>
""" % size)
    fonts.append("Fonts/%s.spritefont" % name)
# MenuWithItems: the target flies at y = Evaluate(x) + 250 as x crosses the screen.
write("Curves/Curve.xml", """<?xml version="1.0" encoding="utf-8"?>
<XnaContent>
  <Asset Type="Microsoft.Xna.Framework.Curve">
    <PreLoop>Cycle</PreLoop>
    <PostLoop>Cycle</PostLoop>
    <Keys>0 0 0 0 Smooth 320 -120 0 0 Smooth 640 0 0 0 Smooth 960 120 0 0 Smooth 1280 0 0 0 Smooth</Keys>
  </Asset>
</XnaContent>
""")

# Sounds: effects a few hundred ms, songs 1 s (44.1 kHz stereo: Vorbis fails on 22 kHz mono)
for name in ["MenuSelection", "MenuBack", "MenuMove", "Wrong", "Explosion1", "Explosion2", "Explosion3",
             "Explosion4", "Good1", "Good2", "Good3"]:
    wav("Sounds/Effects/" + name, 0.3)
for i in range(1, 20):
    wav("Sounds/Fun/Fun%d" % i, 0.3)
for name in ["Music/Parody", "Effects/Winner", "Effects/Loser"] + ["Tutorial/Sound%d" % i for i in range(1, 11)] \
        + ["Music/Song%d" % i for i in range(1, 14)]:
    wav("Sounds/" + name, 1)

# Content.mgcb (importer and processor hold for the /build lines after them)
lines = ["#----------------------------- Global Properties ----------------------------#", "",
         "/outputDir:bin/$(Platform)", "/intermediateDir:obj/$(Platform)", "/platform:DesktopGL", "/config:",
         "/profile:Reach", "/compress:False", "",
         "#-------------------------------- References --------------------------------#", "", "",
         "#---------------------------------- Content ---------------------------------#", "",
         "/importer:TextureImporter", "/processor:TextureProcessor"] + ["/build:" + t for t in textures] \
    + ["/importer:FontDescriptionImporter", "/processor:FontDescriptionProcessor"] + ["/build:" + f for f in fonts] \
    + ["/importer:WavImporter", "/processor:SoundEffectProcessor"] + ["/build:" + e for e in effects] \
    + ["/processor:SongProcessor"] + ["/build:" + s for s in songs] \
    + ["/importer:XmlImporter", "/processor:PassThroughProcessor", "/build:Curves/Curve.xml"] \
    + ["/copy:Video/%s.xnb" % v for v in ["company", "game", "campaign outro 1", "campaign outro 2"]]
write("Content.mgcb", "\n".join(lines) + "\n")
