/*
 * Builds the main menu scene in code. It adds the EventSystem, KeyBinding and a canvas, then
 * creates the MainMenuManager. Each panel is then created under the canvas with its two-language
 * texts and buttons. The panels and buttons are stored in the manager's fields, and every button
 * points at a manager method, so the manager gets all its references here. Fading is added last,
 * after the whole UI exists.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene "mainMenu": MainMenuManager with its panels (language, input choice, tutorial prompt,
/// resume-dungeon prompt, the load-save windows), the camera prefab it instantiates on the first
/// visit, the scene's EventSystem, KeyBinding and Fading.
/// </summary>
public static class MainMenuScene
{
    public static void Build()
    {
        SceneKit.EventSystem();
        SceneKit.KeyBinding();

        GameObject canvas = SceneKit.Canvas();
        Transform ui = canvas.transform;
        MainMenuManager menu = SceneKit.Add<MainMenuManager>(SceneKit.Object("MainMenuManager"));
        menu.ULTIMATE = false;
        menu.CAMERA = Prefabs.Camera;

        // Language choice (first start): its animator shows and hides it.
        GameObject lang = SceneKit.Panel(ui, "LanguagePanel");
        menu.LangChange = SceneKit.Animator(lang);
        SceneKit.Wording(lang.transform, "LanguageTitle", "Choose your language", "Выберите язык");
        // LangButton gets a language index, 0 for English and 1 for Russian. def_Lang keeps the
        // English button's GameObject, and the button's label is created under that object
        // afterwards.
        menu.def_Lang = SceneKit.Button(lang.transform, "ButtonEnglish", () => menu.LangButton(0)).gameObject;
        SceneKit.Text(menu.def_Lang.transform, "Label", "English");
        Button russian = SceneKit.Button(lang.transform, "ButtonRussian", () => menu.LangButton(1));
        SceneKit.Text(russian.transform, "Label", "Русский");

        // Input choice (new game): 0 keyboard and mouse, 1 gamepad.
        GameObject input = SceneKit.Panel(ui, "InputPanel");
        // Unlike the language panel's animator, this one is not stored in a manager field; the
        // manager reaches the panel through CheckInput.
        SceneKit.Animator(input);
        menu.CheckInput = input;
        SceneKit.Wording(input.transform, "InputTitle", "Choose your controls", "Выберите управление");
        // This follows the same pattern as the language buttons: def_input keeps the keyboard
        // button's GameObject, and each lambda passes its fixed input index.
        menu.def_input = SceneKit.Button(input.transform, "ButtonKeyboard", () => menu.ChoseInputButton(0)).gameObject;
        SceneKit.Wording(menu.def_input.transform, "Label", "Keyboard and mouse", "Клавиатура и мышь");
        Button gamepad = SceneKit.Button(input.transform, "ButtonGamepad", () => menu.ChoseInputButton(1));
        SceneKit.Wording(gamepad.transform, "Label", "Gamepad", "Геймпад");

        // Tutorial prompt.
        menu.LoadTutorial = SceneKit.Panel(ui, "TutorialPanel", false);
        SceneKit.Wording(menu.LoadTutorial.transform, "TutorialTitle", "Play the tutorial?", "Пройти обучение?");
        // Method groups bind these buttons straight to the manager's instance methods. The
        // tutorial panel is the only one here created with the extra false argument to Panel.
        Button start = SceneKit.Button(menu.LoadTutorial.transform, "ButtonStartTutorial", menu.ButtonStartTutorial);
        SceneKit.Wording(start.transform, "Label", "Start the tutorial", "Начать обучение");
        Button skip = SceneKit.Button(menu.LoadTutorial.transform, "ButtonSkipTutorial", menu.ButtonSkipTutorial);
        SceneKit.Wording(skip.transform, "Label", "Skip the tutorial", "Пропустить обучение");

        // Resume the saved dungeon floor (Ultimate).
        menu.LoadDungWarn = SceneKit.Panel(ui, "LoadDungeonPanel");
        SceneKit.Wording(menu.LoadDungWarn.transform, "LoadDungeonTitle", "Continue the saved dungeon?", "Продолжить сохранённое подземелье?");
        Button resume = SceneKit.Button(menu.LoadDungWarn.transform, "ButtonContinue", menu.LoadDungConfirm);
        SceneKit.Wording(resume.transform, "Label", "Continue", "Продолжить");
        Button cancel = SceneKit.Button(menu.LoadDungWarn.transform, "ButtonCancel", menu.LoadDungCancel);
        SceneKit.Wording(cancel.transform, "Label", "Cancel", "Отмена");

        // Loading a saved profile: ask, the found save, nothing found.
        menu.LoadAsk = SceneKit.Panel(ui, "LoadAskPanel");
        SceneKit.Wording(menu.LoadAsk.transform, "LoadAskText", "Load a saved game?", "Загрузить сохранённую игру?");
        // The three New game buttons on LoadAsk, LoadWarning and LoadAskFail all call the one
        // NewGameButton, so every way out of loading ends in the same method.
        Button load = SceneKit.Button(menu.LoadAsk.transform, "ButtonLoadSave", menu.TryLoadFromCloud);
        SceneKit.Wording(load.transform, "Label", "Load", "Загрузить");
        Button fresh = SceneKit.Button(menu.LoadAsk.transform, "ButtonNewGame", menu.NewGameButton);
        SceneKit.Wording(fresh.transform, "Label", "New game", "Новая игра");

        menu.LoadWarning = SceneKit.Panel(ui, "LoadWarningPanel");
        // This text gets no English or Russian wording here, unlike every other title in the
        // scene.
        SceneKit.Text(menu.LoadWarning.transform, "LoadWarningText");
        Button confirm = SceneKit.Button(menu.LoadWarning.transform, "ButtonLoadConfirm", menu.LoadComplete);
        SceneKit.Wording(confirm.transform, "Label", "Load", "Загрузить");
        Button back = SceneKit.Button(menu.LoadWarning.transform, "ButtonLoadNewGame", menu.NewGameButton);
        SceneKit.Wording(back.transform, "Label", "New game", "Новая игра");

        menu.LoadAskFail = SceneKit.Panel(ui, "LoadFailPanel");
        SceneKit.Wording(menu.LoadAskFail.transform, "LoadFailText", "No saved game was found.", "Сохранение не найдено.");
        Button anew = SceneKit.Button(menu.LoadAskFail.transform, "ButtonFailNewGame", menu.NewGameButton);
        SceneKit.Wording(anew.transform, "Label", "New game", "Новая игра");

        // The controls panel opens the load question as the button's own listener (GameObject.SetActive).
        Button ask = SceneKit.Button(input.transform, "ButtonLoadGame", () => menu.LoadAsk.SetActive(true));
        SceneKit.Wording(ask.transform, "Label", "Load a saved game", "Загрузить сохранение");

        SceneKit.Fading();
    }
}
