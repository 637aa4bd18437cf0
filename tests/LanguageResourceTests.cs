/*
 * Reads texts by id and language from the language files, and records the lookups that failed,
 * with each test building its objects through the static factories.
 */
using System;
using LanguageResource.EntityLibrary;
using LgcPUB;
using Xunit;

namespace Tests
{
    /// <summary>
    /// LanguageResource's text lookup from the language files (tests/XMLLanguage, the default
    /// XMLLanguagePath folder beside the test assembly), and its log of texts it could not find.
    /// </summary>
    public class LanguageResourceTests
    {
        [Fact]
        public void TextIsLookedUpByIdAndLanguage()
        {
            // The call without a language gives the Chinese text, the Quoted entry comes back with
            // a real apostrophe and newline, and an unknown id or an unknown file gives an empty
            // string.
            GetLanguageInfo logic = GetLanguageInfo.CreateInstance("Logic");
            Assert.Equal("找不到方法{0}", logic.GetInfoDesc("FindMethodError"));
            Assert.Equal("Method {0} not found", logic.GetInfoDesc("FindMethodError", "EN"));
            Assert.Equal("It's done\nnext", logic.GetInfoDesc("Quoted"));
            Assert.Equal("", logic.GetInfoDesc("NoSuchId"));
            Assert.Equal("", GetLanguageInfo.CreateInstance("NoSuchFile").GetInfoDesc("FindMethodError"));
        }

        [Fact]
        public void MissingTextIsLoggedOncePerIdAndTag()
        {
            FailGetLanguageInfoLogDoc log = FailGetLanguageInfoLogDoc.GetFailGetLanguageInfoLogDoc("MissingTextLog");
            // Clearing first leaves only these three writes; the repeated id and tag updates the
            // existing entry's title, so two entries remain.
            log.ClearLog();
            log.WriteLog("Logic", "NoSuchId", "");
            log.WriteLog("Logic", "NoSuchId", "没有的文字");
            log.WriteLog("SQLInProject", "NoSuchId", "");

            FailGetLanguageInfoLogDoc saved = FailGetLanguageInfoLogDoc.GetFailGetLanguageInfoLogDoc("MissingTextLog");
            Assert.Equal(2, saved.FGLInfoList.Count);
            Assert.Equal("没有的文字", saved.FGLInfoList["NoSuchId", "Logic"].CNFieldTitle);
            Assert.True(saved.FGLInfoList.Exist("NoSuchId", "SQLInProject"));
        }

        [Fact]
        public void MissingMethodIsReportedWithTheLanguageText()
        {
            // The message is the FindMethodError text with the method name put into its
            // placeholder.
            Exception ex = Assert.Throws<Exception>(() => new LgcBase().GetMethod<string>("NoSuchMethod"));
            Assert.Equal("找不到方法NoSuchMethod", ex.Message);
        }
    }
}
