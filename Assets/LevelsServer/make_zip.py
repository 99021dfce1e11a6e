# Builds levels.zip for the sample levels server: the built-in levels, each with 5 more moves.
import json, pathlib, zipfile

here = pathlib.Path(__file__).resolve().parent
with zipfile.ZipFile(here / "levels.zip", "w", zipfile.ZIP_DEFLATED) as z:
    for f in sorted((here.parent / "Levels").glob("level_*.json")):
        level = json.loads(f.read_text())
        level["MovesLimit"] = level["MovesForStar"][0] = level["MovesLimit"] + 5
        z.writestr(f.name, json.dumps(level, separators=(",", ":")))
